using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ViewResolverSymbolSite 
        : TemplateTableSymbolSite
    {
        public ViewResolverSymbolSite()
            : base()
        {
        }

        /// <summary>
        /// Builds one component per address, keyed by the domain that address resolves to, then
        /// registers and connects them. Two addresses resolving to the same domain make
        /// ToDictionary throw.
        /// </summary>
        public Dictionary<Domain, Component> RebuildPath(Io io, Dictionary<ushort, Address> addresses)
        {
            Dictionary<Domain, Component> ioDomains =
                addresses.Select(
                        indexAndAddress => new Tuple<ushort, Domain>(
                            indexAndAddress.Key,
                            ChangeCommand.GetDomain(indexAndAddress.Value)))
                    .ToDictionary(
                        indexAndDomain => indexAndDomain.Item2,
                        indexAndDomain => CreateComponent(io, indexAndDomain));

            // Registration must come before connecting so every component exists in the manager
            // when it is linked to its port.
            RegisterComponents(ioDomains.Values);

            ConnectComponents(ioDomains);

            return ioDomains;
        }

        private static Component CreateComponent(Io io, Tuple<ushort, Domain> indexAndDomain)
        {
            ushort ioIndex = indexAndDomain.Item1;
            Domain ioDomain = indexAndDomain.Item2;
            // Names are one-based: index 0 becomes "1".
            string name = (ioIndex + 1).ToString(CultureInfo.InvariantCulture);
            // The resolved domain must carry and sum signals; any other domain type makes these
            // casts throw.
            Signals carriedSignals = ((ICarriesSignals) ioDomain).CarriedSignals;
            uint summingCount = ((ISumsSignals) ioDomain).SummingCount;
            return new Component(io, ioIndex, name, carriedSignals, summingCount);
        }

        /// <summary>
        ///   Attempts to register all of the passed domains with
        ///   the global domains manager.
        /// </summary>
        /// <param name="components">
        ///   The set of domains to be registered; must not be <c>null</c>.
        /// </param>
        private void RegisterComponents(IEnumerable<Component> components)
        {
            // Any registration failures
            Domain[] unregisteredDomains =
                ChangeCommand
                    .Register(components.ToArray<Domain>())
                    .ToArray();

            // Any domain the manager refused aborts the build with an exception that lists the
            // refused domains.
            if (unregisteredDomains.Length != 0)
            {
                throw new InvalidOperationException(
                    "Failed to register component domains: " +
                    unregisteredDomains.AsString());
            }
        }

        /// <summary>
        ///   Connects each domain to its enclosed children.
        /// </summary>
        /// <param name="domainsAndComponents">
        ///   The set of domains to have hierarchies set up between them, and
        ///   the IO port each domain corresponds to.
        /// </param>
        private void ConnectComponents(Dictionary<Domain, Component> domainsAndComponents)
        {
            foreach (var domainAndIo in domainsAndComponents)
            {
                Component ioDomain = domainAndIo.Value;
                Domain ioPort = domainAndIo.Key;

                // Each component is connected to the domain its address resolved to.
                ioDomain.ConnectOutlineAndSaveStream(ioPort, false);
            }
        }
    }
}
