/*
 * Builds one Component per entry of an index-to-address map, registers all of them as domains, and
 * then attaches each one to the domain its address resolved to. RegisterComponents runs these
 * steps in order: creation, registration, then attachment. It returns the components keyed by
 * their resolved domain. A registration failure throws before any attachment happens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class ComponentDomainRegistrar : DomainManagementBase
    {
        public ComponentDomainRegistrar()
        {
        }

        public Dictionary<Domain, Component> RegisterComponents([NotNull] Io io, [NotNull] Dictionary<ushort, Address> addresses)
        {
            // Each address is resolved through the shared DomainsManager, and the result becomes
            // the dictionary key. If two addresses resolve to the same domain, ToDictionary throws
            // ArgumentException; a null domain key makes it throw ArgumentNullException.
            var components =
                addresses.Select(pair => Tuple.Create(pair.Key, this.DomainsManager.GetDomain(pair.Value)))
                          .ToDictionary(tuple => tuple.Item2, tuple => CreateComponent(io, tuple));

            this.RegisterDomains(components.Values);

            this.AttachComponents(components);

            return components;
        }

        private static Component CreateComponent([NotNull] Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;

            // The name is the one-based key as invariant text: key 0 gives "1". The sum is an int,
            // so key 65535 gives "65536" without wrapping.
            var name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // The resolved domain must implement both ICarriesSignals and ISumsSignals, otherwise
            // these casts throw InvalidCastException.
            var signals = ((ICarriesSignals)domain).CarriedSignals;
            var summingCount = ((ISumsSignals)domain).SummingCount;

            return new Component(io, index, name, signals, summingCount);
        }

        private void RegisterDomains(IEnumerable<Component> components)
        {
            // Any component the manager rejects appears in failed, and even one rejection aborts
            // the whole call.
            var failed = this.DomainsManager.Register(components.ToArray<Domain>()).ToArray();
            if (failed.Length != 0)
            {
                throw new InvalidOperationException(
                    "Failed to register component domains: " + failed.AsString(false, true, " "));
            }
        }

        private void AttachComponents(Dictionary<Domain, Component> components)
        {
            foreach (var pair in components)
            {
                var component = pair.Value;
                var domain = pair.Key;

                component.IncreaseGroupAndDeleteImage(domain, false);
            }
        }
    }
}
