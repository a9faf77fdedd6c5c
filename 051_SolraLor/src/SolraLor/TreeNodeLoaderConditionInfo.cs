using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Component domain provider which creates and registers component domains for an IO domain
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class TreeNodeLoaderConditionInfo :
        DeploymentServiceConditionInfo
    {
        /// <summary>
        /// Convenience constructor
        /// </summary>
        public TreeNodeLoaderConditionInfo()
        {
        }

        /// <summary>
        /// Creates and registers a component domain for each of the specified addresses
        /// </summary>
        /// <param name="parentIo">The IO domain which contains the components</param>
        /// <param name="addresses">The addresses of the source domains, keyed by index</param>
        /// <returns>The created components mapped by their source domains</returns>
        public Dictionary<Domain, Component> FormatLine(Io parentIo, Dictionary<UInt16, Address> addresses)
        {
            // ToDictionary throws if two addresses resolve to the same domain, since each source
            // domain must map to exactly one component.
            Dictionary<Domain, Component> components = addresses.Select(ResolveDomain)
                .ToDictionary(indexedDomain => indexedDomain.Item2, indexedDomain => CreateComponent(parentIo, indexedDomain));
            // Registration must succeed before the source domains are removed, otherwise a failure
            // would leave components stripped of their sources.
            RegisterComponents(components.Values);
            RemoveSourceDomains(components);
            return components;
        }

        /// <summary>
        /// Initializes a component instance from the specified parent IO domain and the indexed source domain
        /// </summary>
        /// <param name="parentIo">The IO domain which is the parent of this component</param>
        /// <param name="indexedDomain">The index of this component and the domain carrying its signals</param>
        /// <returns>The initialized instance</returns>
        private static Component CreateComponent(Io parentIo, Tuple<UInt16, Domain> indexedDomain)
        {
            UInt16 index = indexedDomain.Item1;
            Domain domain = indexedDomain.Item2;
            // Names are one-based while indices are zero-based; for example, index 0 gives the
            // name "1".
            string name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // Both casts throw InvalidCastException if the source domain does not carry signals or
            // does not sum them.
            ICarriesSignals carriesSignals = (ICarriesSignals)domain;
            Signals signals = carriesSignals.CarriedSignals;
            ISumsSignals sumsSignals = (ISumsSignals)domain;
            UInt32 sums = sumsSignals.SummingCount;
            return new Component(parentIo, index, name, signals, sums);
        }

        /// <summary>
        /// Registers all of the specified components
        /// </summary>
        /// <param name="componentsToRegister">The components to register</param>
        private void RegisterComponents(IEnumerable<Component> componentsToRegister)
        {
            // Register returns the domains it failed to register, so any non-empty result aborts
            // the operation.
            Domain[] notRegistered = DomainsManager.Register(componentsToRegister.ToArray()).ToArray();
            if (notRegistered.Length != 0)
            {
                throw new InvalidOperationException(
                    "Failed to register component domains: " + notRegistered.AsString(false, true, " "));
            }
        }

        /// <summary>
        /// Removes each source domain from the component mapped to it
        /// </summary>
        /// <param name="components">The components mapped by their source domains</param>
        private void RemoveSourceDomains(Dictionary<Domain, Component> components)
        {
            foreach (var entry in components)
            {
                Component component = entry.Value;
                Domain address = entry.Key;
                component.RemoveFormAndDisconnectNetwork(address, false);
            }
        }

        private Tuple<UInt16, Domain> ResolveDomain(KeyValuePair<UInt16, Address> indexedAddress)
        {
            return Tuple.Create(indexedAddress.Key, DomainsManager.GetDomain(indexedAddress.Value));
        }
    }
}
