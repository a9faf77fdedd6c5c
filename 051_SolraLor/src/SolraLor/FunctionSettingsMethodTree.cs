using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Helper for the RegisterUnresolvedHosts method.
    /// </summary>
    internal sealed class FunctionSettingsMethodTree : DisposableObject
    {
        /// <summary>
        /// Holds only the hosts that were unresolved at construction.
        /// </summary>
        private SnapshottedHost[] snapshottedHosts;

        /// <summary>
        /// Create the instance with a set of snapshotted hosts, keeping those which are not yet resolved.
        /// </summary>
        /// <param name="snapshottedHosts">The snapshotted hosts to resolve.</param>
        public FunctionSettingsMethodTree(SnapshottedHost[] snapshottedHosts)
        {
            // Filtering happens once here, so hosts resolved later are still processed.
            this.snapshottedHosts = snapshottedHosts
                .Where(snapshottedHost => !snapshottedHost.IsResolved)
                .ToArray();
        }

        internal static readonly TraceSource syncObjectIDAndpreviousLine = NetManager.outputCollection;

        /// <summary>
        /// Attempt to register hosts in the local host table.
        /// </summary>
        public void ListTreeNodeAndPublishLine(DomainsManager domainsManager)
        {
            // Hosts with a null Host are dropped before registration.
            System.Collections.Generic.Dictionary<SnapshottedHost, Host> resolutions = snapshottedHosts.PublishLine();

            syncObjectIDAndpreviousLine.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", resolutions.Count);
            // Register returns the domains it could not register; a set makes the later membership
            // test cheap.
            System.Collections.Generic.HashSet<Domain> failedDomains = new System.Collections.Generic.HashSet<Domain>(domainsManager.Register(resolutions.Values.ToArray<Domain>()));

            // A partial failure only logs a warning; the remaining hosts are still processed.
            if (failedDomains.Count > 0)
                syncObjectIDAndpreviousLine.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedDomains.Count);

            // Only hosts that registered successfully are linked back to their snapshot entry.
            foreach (var entry in resolutions.Where(entry => entry.Value != null && !failedDomains.Contains(entry.Value)))
                ResetRegisteredHost(entry.Key, entry.Value);
        }

        private static void ResetRegisteredHost(SnapshottedHost snapshottedHost, Host host)
        {
            // Links the snapshot entry to the new host before its status is reset.
            snapshottedHost.CheckDatabase(host);
            //   Mark the host's status as unknown.
            host.NetStatus = NetworkStatus.Unknown;
        }

        /// <summary>
        /// Dispose of the instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">If true dispose *managed* resources, otherwise don't.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                //   If the process is exiting it is optimal for performance to leave the memory to be reaped by the GC at
                //   application exit; explicitly dispsoing is more expensive, especially when the program is already exiting.
                if (canDisposeManagedResources)
                {
                    // The array is released only on explicit disposal; the base disposal always
                    // runs.
                    snapshottedHosts = null;
                }
            }

            finally { base.Dispose(canDisposeManagedResources); }
        }
    }
}
