/*
 * Builds one component per addressed domain for an IO, keyed by the domain each address resolves
 * to. The work runs in three steps. Each component is built from its domain's carried signals and
 * summing count, then all are registered with the domains manager in one batch, then each closes
 * its network and adds a command for its domain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ComponentsCreator : DomainsManagerConsumer
    {
        [NotNull]
        public Dictionary<Domain, Component> CreateComponents(
            [NotNull] Io io, [NotNull] Dictionary<ushort, Address> addressesByIndex)
        {
            // If two addresses resolve to the same domain, ToDictionary throws ArgumentException.
            var components = addressesByIndex
                .Select(x => Tuple.Create(x.Key, DomainsManager.GetDomain(x.Value)))
                .ToDictionary(x => x.Item2, x => CreateComponent(io, x));
            RegisterComponents(components.Values);
            ConnectComponents(components);
            return components;
        }

        private static Component CreateComponent(Io io,
            Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;
            // The label is one-based, so index 0 gives "1". The addition is done in int, so index
            // 65535 gives "65536" without wrapping.
            var label = (index + 1).ToString(CultureInfo.InvariantCulture);

            // The domain must implement both ICarriesSignals and ISumsSignals, or these casts
            // throw InvalidCastException.
            var carriedSignals = ((ICarriesSignals)domain).CarriedSignals;
            var numInputs = ((ISumsSignals)domain).SummingCount;
            return new Component(io, index, label,
                carriedSignals, numInputs);
        }

        /// <exception cref="InvalidOperationException">Throws if any device domains
        /// could not be registered</exception>
        private void RegisterComponents([NotNull] IEnumerable<Component> components)
        {
            var leftoverDomains = DomainsManager.Register(components.ToArray()).ToArray();
            if (leftoverDomains.Length > 0)
                throw new InvalidOperationException("Failed to register component domains: " +
                                                    leftoverDomains.AsString(false));
        }

        private void ConnectComponents([NotNull] Dictionary<Domain, Component> components)
        {
            foreach (var kvp in components)
            {
                var componentValue = kvp.Value;
                var domain = kvp.Key;
                componentValue.CloseNetworkAndAddCommand(domain);
            }
        }
    }
}
