using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Creates an activity service that returns the addresses of the registered hosts and of the sub hosts of the docking pane options
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DriveInfoActivityService
    {
        private readonly DomainResolverActivityService domainResolver;
        private readonly DockingPaneOptionsActivityService dockingPaneOptions;
        /// <summary>
        /// Built once per instance; holds the clone-pane address of the net table's load activity
        /// and the logicals host address, which are never returned even when offline.
        /// </summary>
        private readonly HashSet<Address> excludedAddresses;

        [ImportingConstructor]
        private DriveInfoActivityService(DomainResolverActivityService domainResolver, IProvidesLogicalsHost logicalsHostProvider,
            DockingPaneOptionsActivityService dockingPaneOptions)
        {
            this.domainResolver = domainResolver;
            this.dockingPaneOptions = dockingPaneOptions;

            this.excludedAddresses = new HashSet<Address>
            {
                new Address(this.domainResolver.NetTableProvider.LoadActivity.ClearImageAndClonePane),
                logicalsHostProvider.LogicalsHost.Address,
            };
        }

        public HashSet<Address> LoadActivity
        {
            get
            {
                // A fresh set on every read, so callers may keep or change it; duplicates between
                // registered hosts and sub hosts collapse here.
                return new HashSet<Address>(GetAddresses());
            }
        }

        private IEnumerable<Address> GetAddresses()
        {
            // Get all registered hosts that are not to be excluded and are not online right now

            foreach (var address in from host in domainResolver.HostsManager.AllHosts
                where ShouldInclude(host)
                select host.Address)
            {
                yield return address;
            }

            // Sub hosts of the docking pane options are added without the exclusion or online
            // checks applied to registered hosts.
            foreach (var address in from subHost in dockingPaneOptions.QuoteView select subHost.Address)
            {
                yield return address;
            }
        }
        /// <summary>
        /// Returns if the provided host should be considered for a registered address
        /// </summary>
        /// <param name="host">The host to check</param>
        /// <returns>Returns true if the host is not excluded and not online</returns>
        private bool ShouldInclude(Host host)
        {
            if (excludedAddresses.Contains(host.Address))
                return false;

            // Only addresses that are not online right now are included
            return !(host.NetStatus == NetworkStatus.Online);
        }
    }
}
