/*
 * Creates and registers the single host domain that all logical IO hangs under, and exposes its
 * address and Host object. Registration happens in OnImportsSatisfied, the first point at which
 * the imported DomainsManager is set. Both properties look the host up through DomainsManager on
 * every access rather than caching it.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Exported both under the IProvidesLogicalsHost contract and as its own type, so either kind
    /// of import gets the one shared instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared), Export(typeof (IProvidesLogicalsHost)), Export]
    internal sealed class LogicalsHostDomainsProvider : DomainsProviderBase, IProvidesLogicalsHost
    {
        /// <summary>
        /// The same label names the host, its DeviceID and its classification, and is the name that
        /// LogicalsHostId resolves.
        /// </summary>
        private const string HostIdLabel = "Logicals";

        /// <summary>
        /// Gets the <see cref="Address"/> argument of the logical IO's host's domain.
        /// </summary>
        public Address LogicalsHostId
        {
            get { return DomainsManager.Resolve(new DomainName(HostIdLabel), RoutingAssignerArgs.IoStyle.Source); }
        }

        /// <summary>
        /// Gets the <see cref="Host"/> domain object for the logical IO infrastructure.
        /// </summary>
        public Host LogicalsHost
        {
            get
            {
                var hostId = LogicalsHostId;
                // Throws unless the resolved address is a host ID and the domain registered there
                // is a Host.
                if (hostId.IsHostID)
                {
                    var host = DomainsManager.GetDomain(hostId) as Host;
                    if (host != null)
                    {
                        return host;
                    }
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        /// <summary>
        /// MEF calls this after setting the imports, so DomainsManager is no longer null when the
        /// host is registered.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            RegisterLogicalsHost();
        }

        private void RegisterLogicalsHost()
        {
            var hostLocation = new DeviceID(HostIdLabel);
            var sourceInfo = new IODevice.Classification(HostIdLabel, false);
            var hostDomain = new Host(HostIdLabel, hostLocation, sourceInfo) {NetStatus = NetworkStatus.Online};
            // A refused registration throws, which makes composition of this part fail.
            if (!DomainsManager.RegisterDomain(hostDomain))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
