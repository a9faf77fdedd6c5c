using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This class enables the ability to instantiate component domains
    /// </summary>
    internal sealed class ComponentDomainFactory : DomainsManagerAccessor
    {
        /// <summary>
        /// Instantiates component domains using the specified parameters
        /// </summary>
        /// <param name="parentIo">The parent io of the new component domains</param>
        /// <param name="addressesByIndex">Configuration information describing each component domain to instantiate.  Addresses mapped to local component indices are the instantiation parameter</param>
        public Dictionary<Domain, Component> CreateComponents(Io parentIo, Dictionary<UInt16, Address> addressesByIndex)
        {
            // The result is keyed by domain, so two addresses resolving to the same domain make
            // ToDictionary throw ArgumentException, as does a null domain key.
            var domainComponentPairing = addressesByIndex
                .Select(pair => Tuple.Create(pair.Key, DomainsManager.GetDomain(pair.Value)))
                .ToDictionary(z => z.Item2, z => CreateComponent(parentIo, z));
            // Registration comes before attaching, and a registration failure throws before any
            // component is attached.
            RegisterComponents(domainComponentPairing.Values);
            AttachComponents(domainComponentPairing);
            return domainComponentPairing;
        }

        private static Component CreateComponent(Io parentIo, Tuple<UInt16, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;
            // The name is one-based: local index 0 gets the name "1".
            string name = (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Both casts throw InvalidCastException if the domain does not carry signals or sum
            // signals.
            Signals signals = ((ICarriesSignals) domain).CarriedSignals;
            uint summingCount = ((ISumsSignals) domain).SummingCount;
            return new Component(parentIo, index, name, signals, summingCount);
        }

        private void RegisterComponents(IEnumerable<Component> components)
        {
            var unregisteredDomains = DomainsManager.Register(components.ToArray<Domain>()).ToArray();
            if (unregisteredDomains.Length != 0) throw new InvalidOperationException("Failed to register component domains: " + unregisteredDomains.AsString(stringDelimiter: " "));
        }

        private void AttachComponents(Dictionary<Domain, Component> domainComponentPairing)
        {
            foreach (var domainComponentPair in domainComponentPairing)
            {
                var component = domainComponentPair.Value;
                var domain = domainComponentPair.Key;
                component.ViewOptionsAndExtractControl(domain, false);
            }
        }
    }
}
