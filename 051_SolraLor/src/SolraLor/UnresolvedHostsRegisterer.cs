/*
 * Registers the snapshotted hosts that have not yet been resolved to a registered host. It asks a
 * converter for a map from each unresolved snapshot to a reconstructed host and registers the
 * reconstructed hosts in one batch. Then, for each one that registered without failure, it updates
 * the snapshot and sets the host's network status to Unknown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class UnresolvedHostsRegisterer : DisposableObject
    {
        private SnapshottedHost[] m_unresolvedHosts;

        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
        {
            // Only the unresolved hosts are kept, and resolved ones are ignored from this point
            // on.
            m_unresolvedHosts = snapshottedHosts.Where(host => !host.IsResolved).ToArray();
        }

        internal static readonly TraceSource trace = NetManager.nameToken;

        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            var targetStore = AspectTypeDriveConverter.OrderResource(m_unresolvedHosts);
            trace.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", targetStore.Count);

            // Register returns the domains it could not register. Collecting them in a hash set
            // makes the per-pair check below a direct lookup.
            var failedToRegister = new HashSet<Domain>(domainsManager.Register(targetStore.Values.ToArray<Domain>()));
            if (failedToRegister.Count > 0)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedToRegister.Count);
            }

            // Pairs with no reconstructed host, and those that failed registration, are skipped
            // and their snapshots are left untouched.
            foreach (var pair in targetStore.Where(pair => pair.Value != null && !failedToRegister.Contains(pair.Value)))
            {
                UpdateRegisteredHost(pair.Key, pair.Value);
            }
        }

        private static void UpdateRegisteredHost(SnapshottedHost snapshottedHost, Host reconstructedHost)
        {
            // The snapshot is updated first, and the network status of the reconstructed host is
            // set to Unknown only after that.
            snapshottedHost.CleanAspect(reconstructedHost);

            reconstructedHost.NetStatus = NetworkStatus.Unknown;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    m_unresolvedHosts = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
