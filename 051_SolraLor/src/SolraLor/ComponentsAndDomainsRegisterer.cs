/*
 * Builds one Component per address, keyed by the registry domain that address resolves to,
 * registers those components with the shared DomainsManager, and then has each component find its
 * docking pane using its own domain. Registration must succeed before any component is attached.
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
	/// <summary>
	/// This entity is configured to be used by <see cref="DomainsRegisterer" />
	/// </summary>
	internal sealed class ComponentsAndDomainsRegisterer : DomainsRegisterer
	{
		public ComponentsAndDomainsRegisterer()
		{
		}

		/// <summary>
		/// Domains become dictionary keys, so two addresses resolving to the same domain, or one
		/// resolving to null, make ToDictionary throw before anything is registered.
		/// </summary>
		public Dictionary<Domain, Component> RegisterComponents(Io io, Dictionary<ushort, Address> addresses)
		{
			var tupleList = from kvp in addresses
			                select Tuple.Create(kvp.Key, this.Registry.GetDomain(kvp.Value));

			// Map from domain to component
			var componentsMap = tupleList.ToDictionary(t => t.Item2, t => CreateComponent(io, t));

			// Register components
			this.RegisterComponentDomains(componentsMap.Values);

			AttachComponents(componentsMap);

			return componentsMap;
		}

		// This function converts componentNumber (placement on bus + 1) into a displayable text
		private static Component CreateComponent(Io io, Tuple<ushort, Domain> numberedDomain)
		{
			ushort componentNumber = numberedDomain.Item1;
			var domain = numberedDomain.Item2;

			// The name is the bus position plus one, so position 0 gives "1". The sum is computed
			// as an int, so 65535 gives "65536" without wrapping.
			var componentName = (componentNumber + 1).ToString(CultureInfo.InvariantCulture);
			var carriedSignals = ((ICarriesSignals)domain).CarriedSignals;
			var summingCount = ((ISumsSignals)domain).SummingCount;

			var component = new Component(io, componentNumber, componentName, carriedSignals, summingCount);

			return component;
		}

		/// <exception cref="T:System.InvalidOperationException">If any domains could not be registered.</exception>
		private void RegisterComponentDomains(IEnumerable<Component> components)
		{
			var domains = this.Registry.Register(components.ToArray<Domain>())
			                  .ToArray();

			// Register returns the domains it failed to register, so any entry aborts the whole
			// call and lists them.
			if (domains.Length != 0)
				throw new InvalidOperationException("Failed to register component domains: " + domains.AsString(false, true, " "));
		}

		private void AttachComponents(Dictionary<Domain, Component> componentsMap)
		{
			foreach (var kvp in componentsMap)
			{
				var component = kvp.Value;
				var componentDomain = kvp.Key;

				component.FindDockingPane(componentDomain, false);
			}
		}
	}
}
