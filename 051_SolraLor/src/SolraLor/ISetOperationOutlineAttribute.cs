/*
 * Turns a map of indexes to addresses into registered Component domains, one per address, each
 * keyed by the domain found at its address. Each step depends on the one before it. Domains are
 * looked up first, then components are built from their signal data and registered with the shared
 * DomainsManager. Only after that are icons built and pages replaced. DomainFactoryBase gives
 * every factory the same manager, taken from CoreComponentsImporter.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{
    // ReSharper disable once InconsistentNaming
    internal sealed class ComponentDomainFactory : DomainFactoryBase
    {
        #region Construction


        // ReSharper disable once InconsistentNaming
        public ComponentDomainFactory() { }

        #endregion
        #region Public methods

        public Dictionary<Domain, Component>
            CreateComponents(Io io,
                Dictionary<ushort, Address> addressesByIndex)
        {
            // ToDictionary throws if two addresses resolve to the same domain, so each address
            // must name a distinct domain.
            var result =
                addressesByIndex.Select(pair => System.Tuple.Create(pair.Key, DomainManager.GetDomain(pair.Value)))
                    .ToDictionary(indexedDomain => indexedDomain.Item2,
                        indexedDomain => CreateComponent(io, indexedDomain));

            // A registration failure throws before BuildComponents runs, so icons are built only
            // for a fully registered set.
            RegisterComponents(result.Values);
            BuildComponents(result);

            return result;
        }

        #endregion
        #region Private methods

        private static Component CreateComponent(Io io,
            System.Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;

            // Names are one-based: index 0 gives "1" and index 4 gives "5".
            var name = (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The domain must implement both ICarriesSignals and ISumsSignals, or these casts
            // throw InvalidCastException.
            var carriedSignals = ((ICarriesSignals) domain).CarriedSignals;
            var summingCount = ((ISumsSignals) domain).SummingCount;

            return new Component(io, index, name, carriedSignals, summingCount);
        }

        private void RegisterComponents(
            System.Collections.Generic.IEnumerable<Component> components)
        {
            // Register returns the components it could not register; any such entry makes this
            // method throw with their names in the message.
            var failedToRegister = DomainManager.Register(components.ToArray()).ToArray();

            if (failedToRegister.Length != 0)
            {
                throw new System.InvalidOperationException(
                    "Failed to register component domains: " +
                    failedToRegister.AsString(spaceDelimit: true));
            }
        }

        private void BuildComponents(
            System.Collections.Generic.Dictionary<Domain, Component> components)
        {
            foreach (var pair in components)
            {
                pair.Value.BuildIconAndReplacePage(pair.Key);
            }
        }

        #endregion
    }



    // ReSharper disable once InconsistentNaming
    internal abstract class DomainFactoryBase
    {
        #region Construction

        // ReSharper disable once InconsistentNaming
        protected DomainFactoryBase() { }

        #endregion
        #region Protected properties

        // ReSharper disable once InconsistentNaming
        protected DomainsManager DomainManager => CoreComponentsImporter.DomainsManager;

        #endregion
    }
}
