using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// 	Registers a read snapshot of hosts to their respective
	/// 	owner Nodes.
	/// </summary>
	internal sealed class OutlineDesigner : DisposableObject
	{
		/// <summary>
		/// 	Creates the host registerer with a snapshot context. Any hosts in the context
		/// 	that aren't registered will be taken care of.
		/// </summary>
		/// <param name="allHosts"> </param>
		public OutlineDesigner(SnapshottedHost[] allHosts)
		{
			// Only the unresolved hosts are kept. Resolved hosts have their topology restored
			// elsewhere.
			unresolvedHosts = (from snapshottedHost in allHosts
							where !snapshottedHost.IsResolved
							select snapshottedHost).ToArray();
		}

        internal static readonly TraceSource childSession = NetManager.captionList;
        /// <summary>
		/// 	Registers the unresolved hosts with the given domains manager.
		/// </summary>
		/// <param name="domainsManager"> </param>
		public void FreeAction(DomainsManager domainsManager)
		{
            var memory = unresolvedHosts.ConnectConfig();
            childSession.TraceEvent(TraceEventType.Information, 0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                memory.Count);
            // Register returns the domains it failed to register. The HashSet allows quick checks
            // against the clones.
            var failedDomains = new HashSet<Domain>(domainsManager.Register((from kvp in memory select kvp.Value).ToArray<Domain>()));
            if (failedDomains.Count > 0)
            {
                childSession.TraceEvent(TraceEventType.Warning, 0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                    failedDomains.Count);
            }
            // Only clones that registered get restored. A host that failed stays unresolved in its
            // snapshot.
            var registeredHosts = memory.Where(rec => rec.Value != null && !failedDomains.Contains(rec.Value));
            foreach (var synchronized in registeredHosts)
            {
                RestoreHost(synchronized.Key, synchronized.Value);
            }
		}

        private static void RestoreHost(SnapshottedHost table, Host item)
        {
            table.QuoteSolution(item);
            // The status is reset after the snapshot is bound, because a freshly registered host
            // has no known network state.
            item.NetStatus = NetworkStatus.Unknown;
        }
        private SnapshottedHost[] unresolvedHosts;

        #region Implementation

        protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					unresolvedHosts = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}

		#endregion
    }
}
