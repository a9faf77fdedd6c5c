using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides methods for registration of complete component domains.
    /// </summary>
    /// <remarks>See also: <seealso cref="StoreLoaderConditionSet" />.</remarks>
    internal sealed class ViewInvokerConditionSet : VectorQueueConditionSet
    {
        public ViewInvokerConditionSet()
        {
        }

        /// <summary>
        /// Registers an Io domain with subdomains.
        /// </summary>
        /// <param name="io">The entirely logical Io.</param>
        /// <param name="ioSubDomainAddressTupleByIndex">Physical Io subdomain addresses referred to by the logical Io.</param>
        /// <returns>Logical-to-physical map from Io subdomain to component domain.</returns>
        /// <exception cref="System.InvalidOperationException">Failed to register component domains.</exception>
        public Dictionary<Domain, Component> AttachDialog(Io io, Dictionary<ushort, Address> ioSubDomainAddressTupleByIndex)
        {
            // Each subdomain index is paired with the domain its physical address resolves to, and
            // the dictionary is keyed by that domain. Two indices resolving to the same domain
            // make ToDictionary throw before anything is registered.
            var ioSubDomainComponentMapping = ioSubDomainAddressTupleByIndex.Select(t =>
                Tuple.Create(t.Key, InsertBuilder.GetDomain(t.Value))).
                ToDictionary(t => t.Item2, t => CreateComponent(io, t));
            // Registration runs before attaching. If any component fails to register, the
            // exception stops the method and no component is joined to its subdomain.
            RegisterComponents(ioSubDomainComponentMapping.Values);

            AttachComponents(ioSubDomainComponentMapping);

            return ioSubDomainComponentMapping;
        }

        /// <summary>
        /// Creates a new component for a logical Io.
        /// </summary>
        /// <param name="io">An Io domain.</param>
        /// <param name="ioSubDomainAddressTuple">The index and subdomain for which the new component is created.</param>
        /// <returns>The new (unregistered) component to be registered with the Io.</returns>
        private static Component CreateComponent(Io io, Tuple<ushort, Domain> ioSubDomainAddressTuple)
        {
            var ioSubDomainIndex = ioSubDomainAddressTuple.Item1;
            var ioSubDomain = ioSubDomainAddressTuple.Item2;
            // The component name is the 1-based form of the 0-based index, so index 0 becomes "1",
            // formatted independently of the current culture.
            var ioSubDomainName = (ioSubDomainIndex + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The subdomain is required to implement both ICarriesSignals and ISumsSignals.
            // Otherwise the casts throw InvalidCastException.
            var carriesSignalsType = ((ICarriesSignals)ioSubDomain).CarriedSignals;
            var summingCount = ((ISumsSignals)ioSubDomain).SummingCount;
            return new Component(io, ioSubDomainIndex, ioSubDomainName, carriesSignalsType, summingCount);
        }

        private void RegisterComponents(IEnumerable<Component> componentDomains)
        {
            // Register returns the entries it could not register. An empty result means all
            // succeeded.
            var noRegister = InsertBuilder.Register(componentDomains.ToArray()).ToArray();
            if (noRegister.Length > 0)
            {
                throw new InvalidOperationException("Failed to register component domains: "
                    + noRegister.AsString(false, true));
            }
        }

        private void AttachComponents(Dictionary<Domain, Component> ioSubDomainComponentMapping)
        {
            foreach (var ioSubDomainComponentPair in ioSubDomainComponentMapping)
            {
                var component = ioSubDomainComponentPair.Value;
                var ioSubDomain = ioSubDomainComponentPair.Key;
                component.JoinConditionAndPublishAssistant(ioSubDomain);
            }
        }
    }
}
