using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    internal sealed class ToolbarLayoutActivityQueue : DisposableObject
    {
        #region Private data members.
        private SnapshottedHost[] unresolvedHosts;
        #endregion

        #region Private properties.
        internal static readonly TraceSource nameCollectionAndfirstUserData = NetManager.queryHeader;
        #endregion

        #region Constructor.

        /// <summary>
        /// Constructs a new <see cref="ToolbarLayoutActivityQueue"/> for registering the *unresolved* hosts (<see cref="SnapshottedHost.IsResolved"/> is <see langword="false"/>) of <paramref name="snapshottedHosts"/>.
        /// </summary>
        /// <param name="snapshottedHosts">The collection of snapshotted hosts; only unresolved ones are kept.<br/></param>
        public ToolbarLayoutActivityQueue(SnapshottedHost[] snapshottedHosts)
        {
            // Resolved hosts are dropped here because they map to hosts already registered.
            unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved).ToArray();
        }
        #endregion

        #region Public methods.

        /// <summary>
        /// Converts unresolved <see cref="Snapshotting.SnapshottedHost"/>s passed to the constructor into <see cref="Host"/>s and registers them in <paramref name="domainsManager"/>.
        /// </summary>
        /// <param name="domainsManager">
        /// The <see cref="DomainsManager"/> where <see cref="Host"/>s will be registered.<br/>
        /// </param>
        public void ConnectGroupAndFindStore(DomainsManager domainsManager)
        {
            var clonedHosts = unresolvedHosts.PublishDeployment();
            nameCollectionAndfirstUserData.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", clonedHosts.Count);

            // Register returns the domains it could not register; a set makes the lookups below
            // constant time.
            var failedDomains = new HashSet<Domain>(domainsManager.Register(clonedHosts.Values.ToArray<Domain>()));
            if (failedDomains.Count > 0)
                nameCollectionAndfirstUserData.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedDomains.Count);

            // Only clones that registered successfully are linked back to their snapshots.
            foreach (var pair in clonedHosts.Where(pair => pair.Value != null && !failedDomains.Contains(pair.Value)))
                RestoreRegisteredHost(pair.Key, pair.Value);
        }
        #endregion

        #region Private functions.

        private static void RestoreRegisteredHost(SnapshottedHost snapshottedHost, Host host)
        {
            snapshottedHost.FreeCondition(host);
            // A restored host's status is set to Unknown, since the snapshot says nothing of its
            // current reachability.
            host.NetStatus = NetworkStatus.Unknown;
        }
        #endregion

        #region Overridden methods.

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (!canDisposeManagedResources) return;

                unresolvedHosts = null;
            }
            finally { base.Dispose(canDisposeManagedResources); }
        }
        #endregion
    }
}
