/*
 * Builds the component domains of one logical IO from a map of indices to addresses. Each address
 * is resolved to its registered domain, and a Component is built from that domain's carried
 * signals and summing count. All components are registered in one batch, and each is then rebuilt
 * against its source domain. The returned dictionary maps each source domain to its new component.
 */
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
    /// Provides a class that creates and registers the component domains of a logical IO.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ComponentDomainsProvider : DomainsProviderBase
    {
        public Dictionary<Domain, Component> CreateComponents(Io io, Dictionary<ushort, Address> addresses)
        {
            // Keys are the resolved domains, so two addresses resolving to the same domain make
            // ToDictionary throw ArgumentException before anything is registered.
            var generatedDomains = addresses.Select(kvp => ToIndexedDomain(kvp))
                                            .ToDictionary(tpl => tpl.Item2,
                                                          tpl => ExtractComponent(io, tpl));
            RegisterComponents(generatedDomains.Values);
            // Runs only after the whole batch registered, because a registration failure throws
            // first and no component is rebuilt.
            RebuildComponents(generatedDomains);
            return generatedDomains;
        }

        private static Component ExtractComponent(Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;
            
            // The label is one-based and culture-invariant: index 0 gives "1", index 7 gives "8".
            var busIndexLabel = (index + 1).ToString(CultureInfo.InvariantCulture);
            // The domain must implement both ICarriesSignals and ISumsSignals, or these casts
            // throw InvalidCastException.
            var carriedSignals = ((ICarriesSignals) domain).CarriedSignals;
            var summingCount = ((ISumsSignals) domain).SummingCount;

            return new Component(io, index, busIndexLabel, carriedSignals, summingCount);
        }

        private void RegisterComponents(IEnumerable<Component> components)
        {
            var componentArray = components.ToArray<Domain>();
            var failures = DomainsManager.Register(componentArray).ToArray();
            if (failures.Length != 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " +
                                                    failures.AsString(false));
            }
        }

        private void RebuildComponents(Dictionary<Domain, Component> components)
        {
            foreach (var kvp in components)
            {
                var component = kvp.Value;
                Domain domain = kvp.Key;
                component.RebuildAddinAndJoinDirectory(domain, false);
            }
        }

        private Tuple<ushort, Domain> ToIndexedDomain(KeyValuePair<ushort, Address> indexedAddress)
        {
            return Tuple.Create(indexedAddress.Key, DomainsManager.GetDomain(indexedAddress.Value));
        }
    }
}
