using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// Creates, registers and attaches the component domains of a logical IO domain
    /// </summary>
    internal sealed class ComponentDomainsBuilder : DomainsManagerUser
    {
        public ComponentDomainsBuilder() { }

        /// <summary>
        /// Builds one component per address, keyed by the domain found at that address, then
        /// registers all components and attaches each to that domain. Two addresses resolving to
        /// the same domain make ToDictionary throw.
        /// </summary>
        public Dictionary<Domain, Component> CreateComponents(Io io, Dictionary<ushort, Address> addressesByIndex)
        {
            var result = addressesByIndex.Select(pair => Tuple.Create(pair.Key, DomainsManager.GetDomain(pair.Value))).ToDictionary(indexedDomain => indexedDomain.Item2, indexedDomain => CreateComponent(io, indexedDomain));

            // Registration comes before attaching, so a failed registration throws before any
            // component is given a parent.
            RegisterComponents(result.Values);
            AttachComponentsToHosts(result);

            return result;
        }

        static Component CreateComponent(Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var component = indexedDomain.Item2;
            // Names are one-based: index 0 becomes "1", index 4 becomes "5".
            var name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // The resolved domain must implement both ICarriesSignals and ISumsSignals, or these
            // casts throw InvalidCastException.
            var carries = ((ICarriesSignals) component).CarriedSignals;
            var sums = ((ISumsSignals) component).SummingCount;
            return new Component(io, index, name, carries, sums);
        }

        /// <summary>
        /// Register domain components into domain manager.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Reports if an attempt to register valid interfacing device domains fails.
        /// This should not really ever happen, but it checks for it anyway.
        /// </exception>
        void RegisterComponents(IEnumerable<Component> components)
        {
            var failedToAdd = DomainsManager.Register(components.ToArray<Domain>()).ToArray();
            if (failedToAdd.Length > 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " + failedToAdd.AsString(false, true, " "));
            }
        }

        /// <summary>
        /// Attach each component to the hosting logical device.
        /// NOTE: Unfortunately this is the reverse of how the rest of the
        /// system works: Normally, the logical devices assign parents to
        /// the interfacing devices they own and operate. In this case, we need
        /// to make the hosting Logical Device also the parent of its interfacing devices.
        /// Domains are made of components. The components are found 
        /// via the host's Carried Signals. So the Hosting component must assign 
        /// its carried Signals to the Hosted components.
        /// Failure to patch these components into the hosting device will result in device domains that cannot be traversed to their root
        /// by the port routing system.
        /// </summary>
        void AttachComponentsToHosts(Dictionary<Domain, Component> componentsByParent)
        {
            foreach (var pair in componentsByParent)
            {
                var component = pair.Value;
                var parent = pair.Key;
                // The component's parent is the domain at its address, which reverses the usual
                // direction where logical devices parent their interfacing devices.
                component.AliasTo(parent, false);
            }
        }
    }
}
