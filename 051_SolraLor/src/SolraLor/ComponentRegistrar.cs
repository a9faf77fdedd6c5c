/*
 * Turns indexed addresses into registered, attached components. Each address is resolved to its
 * domain, and that domain supplies the carried signals and summing count for a new Component on
 * the given Io. All components are then registered as domains in one batch, and only after that is
 * each one handed its source domain through AllocateServerAndReplaceBuilder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class ComponentRegistrar: DomainRegistrarBase
	{
		public ComponentRegistrar()
		{
		}

		public Dictionary<Domain, Component> RegisterComponents(Io io, Dictionary<ushort, Address> addresses)
		{
			// The result is keyed by resolved domain, so two addresses that resolve to the same
			// domain make ToDictionary throw ArgumentException.
			Dictionary<Domain, Component> result =
				(from item in addresses
					select System.Tuple.Create(item.Key, Domains.GetDomain(item.Value))).ToDictionary(
					a => a.Item2, a => CreateComponent(io, a));
			RegisterDomains(result.Values);
			AttachComponents(result);
			return result;
		}

		private static Component CreateComponent(Io io, System.Tuple<ushort, Domain> indexedDomain)
		{
			ushort index = indexedDomain.Item1;
			Domain domain = indexedDomain.Item2;
			// Names are one-based: index 0 yields "1".
			string name = (index + 1).ToString(CultureInfo.InvariantCulture);
			Signals carriedSignals = ((ICarriesSignals)domain).CarriedSignals;
			uint summingCount = ((ISumsSignals)domain).SummingCount;
			return new Component(io, index, name, carriedSignals, summingCount);
		}

		private void RegisterDomains(IEnumerable<Component> components)
		{
			Domain[] array = Domains.Register(components.ToArray()).ToArray();
			// Register hands back the domains it could not register, and any such entry aborts
			// before any component is attached.
			if (array.Length != 0)
			{
				throw new InvalidOperationException("Failed to register component domains: " + array.AsString(false, true));
			}
		}

		private void AttachComponents(Dictionary<Domain, Component> components)
		{
			foreach (KeyValuePair<Domain, Component> keyValuePair in components)
			{
				var component = keyValuePair.Value;
				var key = keyValuePair.Key;
				component.AllocateServerAndReplaceBuilder(key, false);
			}
		}
	}
}
