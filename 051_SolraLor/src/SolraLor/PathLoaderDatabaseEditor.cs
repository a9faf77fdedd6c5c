/*
 * Registers the snapshotted hosts that are not yet resolved. The constructor keeps only the
 * unresolved hosts; SelectToolboxAndExtractControl clones their Hosts, registers the clones with
 * the domains manager, logs how many there were and how many failed, and then points each
 * snapshotted host at its registered clone.
 */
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
    internal sealed class PathLoaderDatabaseEditor : DisposableObject
    {
        SnapshottedHost[] unresolvedHosts;

        public PathLoaderDatabaseEditor(SnapshottedHost[] snapshottedHosts)
        {
            // The unresolved set is fixed here, so hosts resolved after construction are still
            // processed.
            unresolvedHosts = snapshottedHosts.Where(hostSnapshot => !hostSnapshot.IsResolved).ToArray();
        }

        /// <summary>
        /// Shares the trace source exposed by NetManager.outputID.
        /// </summary>
        internal static readonly TraceSource rootTimerAndfirstLog = NetManager.outputID;

        public void SelectToolboxAndExtractControl(DomainsManager domainsManager)
        {
            // First, find all of the unresolved snapshotted Hosts, and create clones of the snapshotted Hosts.
            Dictionary<SnapshottedHost, Host> hostClones = unresolvedHosts.RegisterTreeNode();

          rootTimerAndfirstLog.TraceEvent(TraceEventType.Information, 0,
                                        "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", hostClones.Count);

            // Then, register them all under the service domains manager.
            HashSet<Domain> failedDomains = new HashSet<Domain>(domainsManager.Register(hostClones.Values.ToArray<Domain>()));
            // Register returns the domains it failed to register; putting them in a set lets the
            // loop below skip those clones, and any null clone, so only registered hosts are
            // linked back.
            if (failedDomains.Count > 0)
              rootTimerAndfirstLog.TraceEvent(TraceEventType.Warning, 0,
                                            "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedDomains.Count);

            // Finally, update the snapshotted Hosts to point to the registered Hosts.
            foreach (var unresolvedHostAndRegisteredHost in hostClones.Where(unresolvedHostAndRegisteredHost => unresolvedHostAndRegisteredHost.Value != null && !failedDomains.Contains(unresolvedHostAndRegisteredHost.Value)))
                PointToRegisteredHost(unresolvedHostAndRegisteredHost.Key, unresolvedHostAndRegisteredHost.Value);
        }

        /// <summary>
        /// Links the snapshot to its registered host, then sets that host's status to Unknown.
        /// </summary>
        private static void PointToRegisteredHost(SnapshottedHost snapshottedHost, Host registeredHost)
        {
            snapshottedHost.InsertXmlFile(registeredHost);

            registeredHost.NetStatus = NetworkStatus.Unknown;
        }

        /// <summary>
        /// Clearing the array drops the references to the snapshotted hosts; base disposal runs in
        /// the finally block.
        /// </summary>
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
    }
}
