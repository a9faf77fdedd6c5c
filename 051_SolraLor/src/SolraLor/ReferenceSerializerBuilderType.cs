/*
 * Shared MEF part that builds component domains for an Io from a map of indices to addresses.
 * RebuildOutline looks up the domain at each address and creates one Component per entry. It
 * registers all components at once, then calls ReplaceComponentAndClearCommand on each component
 * with its source domain, and returns the map from source domain to component. Registration comes
 * before replacement, so a failed registration throws before any component is changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	[Export,PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed  class ReferenceSerializerBuilderType : ServerScopeBuilderType
	{
		public ReferenceSerializerBuilderType()
		{
		}

		public Dictionary<Domain, Component> RebuildOutline(Io io, Dictionary<ushort, Address> addressesByIndex)
		{
			Dictionary<Domain, Component> dictionary;
			
			IEnumerable<Tuple<ushort, Domain>> indexedDomains = from pair in addressesByIndex
			select this.ResolveDomain(pair);
			// ToDictionary keys on the resolved domain. Two addresses that yield the same domain
			// throw ArgumentException, and a null domain from GetDomain throws as well.
			dictionary = indexedDomains.ToDictionary<Tuple<ushort, Domain>, Domain, Component>(entry => entry.Item2, entry => ReferenceSerializerBuilderType.CreateComponent(io, entry));
			this.RegisterComponents(dictionary.Values);
			this.ReplaceComponents(dictionary);
			return dictionary;
		}

		private static Component CreateComponent(Io io, Tuple<ushort, Domain> indexedDomain)
		{
			ushort item1 = indexedDomain.Item1;
			Domain item2 = indexedDomain.Item2;
			// Component names are one-based, so index 0 is named "1".
			string str = (item1 + 1).ToString(CultureInfo.InvariantCulture);
			// These casts throw if the source domain does not carry or sum signals.
			Signals carriedSignals = ((ICarriesSignals)item2).CarriedSignals;
			uint summingCount = ((ISumsSignals)item2).SummingCount;
			return new Component(io, item1, str, carriedSignals, summingCount);
		}

		private void RegisterComponents(IEnumerable<Component> components)
		{
			Domain[] array = this.DomainsManager.Register(components.ToArray<Domain>()).ToArray<Domain>();
			if (array.Length == 0)
			{
				return;
			}
			throw new InvalidOperationException("Failed to register component domains: " + array.AsString<Domain>(false, true, " "));
		}

		private void ReplaceComponents(Dictionary<Domain, Component> componentsByDomain)
		{
			foreach (KeyValuePair<Domain, Component> keyValuePair in componentsByDomain)
			{
				Component component = keyValuePair.Value;
				Domain domain = keyValuePair.Key;
				component.ReplaceComponentAndClearCommand(domain);
			}
		}

		private Tuple<ushort, Domain> ResolveDomain(KeyValuePair<ushort, Address> indexedAddress)
		{
			return Tuple.Create<ushort, Domain>(indexedAddress.Key, this.DomainsManager.GetDomain(indexedAddress.Value));
		}
	}
}
