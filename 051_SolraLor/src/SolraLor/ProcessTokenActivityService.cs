using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Service for registering unresolved hosts
    /// </summary>
    internal sealed class ProcessTokenActivityService : DisposableObject
    {
        private PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] unresolvedHosts;

        /// <summary>Ctor.</summary>
        /// <param name="snapshottedHosts">All hosts snapshotted</param>
        public ProcessTokenActivityService(PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] snapshottedHosts)
        {
            // Filtered once at construction; hosts that become resolved later are not added.
            unresolvedHosts = snapshottedHosts.Where(x => !x.IsResolved).ToArray();
        }

        internal static readonly TraceSource previousUserData = PRIRORA.SolraLor.NetManager.categoryHeader;

        /// <summary>
        /// Registers all unresolved hosts.
        /// </summary>
        /// <param name="domainsManager">The Domains manager to register the hosts in</param>
        public void NavigateXmlFileAndClonePane(DomainsManager domainsManager)
        {
            // Map the snapshottedHosts to registered hosts
            var hostMap = ActivityResolverActivityService.BuildMemory(unresolvedHosts);

            // The count leaves out hosts with no host, since BuildMemory drops them.
            previousUserData.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", hostMap.Count);

            // Register all the hosts, we'll do a single batch registration
            var failedHosts = new HashSet<Domain>(domainsManager.Register(hostMap.Values.ToArray<Domain>()));

            if (failedHosts.Count > 0)
                previousUserData.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedHosts.Count);

            // Only hosts that registered have their snapshot marked resolved; failed ones stay
            // unresolved.
            foreach (var map in hostMap.Where(x => x.Value != null && !failedHosts.Contains(x.Value)))
            {
                UpdateResolvedHost(map.Key, map.Value);
            }
        }

        private static void UpdateResolvedHost(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost, Host registeredHost)
        {
            // Update the resolved information for the registered host
            snapshottedHost.LoadActivity(registeredHost);

            // While there is house-keeping done for the host... we don't want to perform any activity here
            registeredHost.NetStatus = PRIRORA.SolraLor.NetworkStatus.Unknown;
        }

        /// <summary>Disposes</summary>
        /// <param name="canDisposeManagedResources">If we're disposing managed resources</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Releases the host array only; the hosts themselves are not disposed.
                    unresolvedHosts = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
