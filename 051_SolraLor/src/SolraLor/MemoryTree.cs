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
    /// Registers the component domains for the IO addresses reserved by the logicals engine.
    /// </summary>
    /// <remarks>
    /// Every reserved address is resolved to its domain, a component is created for it under the given IO domain, the components
    /// are registered in the Domains Tree and finally each component is attached to its domain.
    /// </remarks>
    sealed class MemoryTree : AddinStream
    {
        /// <summary>
        /// Creates a new instance of <see cref="MemoryTree"/>.
        /// </summary>
        public MemoryTree()
        {
        }

        /// <summary>
        /// Register the IO mappings provided by logicals engine in the Domains Tree.
        /// </summary>
        /// <param name="io">IO domain that owns the new components.</param>
        /// <param name="indexReservation">Mapping from index in outputArray to IO Address reserved for the index.</param>
        /// <returns>
        /// Dictionary from new Domain registered for a new IO mapping to the associated IO Component.
        /// </returns>
        public Dictionary<Domain, Component> RegisterComponents(Io io, Dictionary<ushort, Address> indexReservation)
        {
            // Keys are the looked-up domains, so two reservations that resolve to the same domain
            // make ToDictionary throw before anything is registered.
            var registeredDomainsToComponents = indexReservation.Select(LookupDomain).ToDictionary(x => x.Item2, CreateIoComponent);
            // Registration must come before attaching, since the components are domains themselves
            // and must exist in the tree first.
            RegisterDomains(registeredDomainsToComponents.Values);
            AttachDomains(registeredDomainsToComponents);
            return registeredDomainsToComponents;

            Tuple<ushort, Domain> LookupDomain(KeyValuePair<ushort, Address> reservation)
            {
                return Tuple.Create(reservation.Key, DomainsManager.GetDomain(reservation.Value));
            }
            Component CreateIoComponent(Tuple<ushort, Domain> indexedDomain)
            {
                return CreateComponent(io, indexedDomain);
            }
        }
        static Component CreateComponent(Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;
            // Names are one-based: index 0 gets the name "1", index 4 gets "5".
            var name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // The casts throw if the resolved domain does not carry or sum signals.
            var signals = ((ICarriesSignals)domain).CarriedSignals;
            var summingCount = ((ISumsSignals)domain).SummingCount;
            return new Component(io, index, name, signals, summingCount);
        }
        void RegisterDomains(IEnumerable<Component> components)
        {
            // Register returns the domains it rejected, so an empty result means every component
            // was registered.
            var failedDomains = DomainsManager.Register(components.ToArray<Domain>()).ToArray();
            if (failedDomains.Length != 0)
            {
                throw new System.InvalidOperationException("Failed to register component domains: " + failedDomains.AsString(false, true, " "));
            }
        }
        void AttachDomains(Dictionary<Domain, Component> domainsToComponents)
        {
            foreach (var pair in domainsToComponents)
            {
                var component = pair.Value;
                var domain = pair.Key;
                // Each component is attached to the domain its reserved address resolved to.
                component.SaveResource(domain, false);
            }
        }
    }
}
