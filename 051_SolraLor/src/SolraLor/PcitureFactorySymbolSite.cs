/*
 * Registers clones of the snapshotted hosts that were not resolved and links each successful clone
 * back to its snapshot entry. The constructor keeps only the unresolved hosts.
 * RebuildProjectAndSaveStream clones them through TogglePlugin, which skips hosts with a null
 * Host, and registers all clones in one call. For each clone that is non-null and was not returned
 * as failed, it calls RebuildPath on the snapshot entry and sets the clone's status to Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Domains;
using Host = PRIRORA.SolraLor.Domains.Host;


namespace SolraLor
{
    internal sealed class PcitureFactorySymbolSite : DisposableObject
    {
        private SnapshottedHost[] unresolvedHosts;

        public PcitureFactorySymbolSite(SnapshottedHost[] snapshottedHosts)
        {
            // The filter runs once at construction, so hosts resolved after this point are still
            // treated as unresolved.
            unresolvedHosts = (from host in snapshottedHosts
                               where !host.IsResolved
                               select host).ToArray();
        }

        /// <summary>
        /// Trace output goes to the trace source held in NetManager.activeSession.
        /// </summary>
        internal static readonly System.Diagnostics.TraceSource Trace = NetManager.activeSession;

        public void RebuildProjectAndSaveStream(DomainsManager domainsManager)
        {
            // compute dictionary of hosts to register (non-resolved only):
            Dictionary<SnapshottedHost, Host> hostsDict = unresolvedHosts.TogglePlugin();
            Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                hostsDict.Count);

            // register all UNRESOLVED hosts to any domain they might belong to:
            var failedDomains = new HashSet<Domain>(
                domainsManager.Register(hostsDict.Values.ToArray<Domain>()));

            // The domains returned by Register are treated as failures. Example: with 5 clones and
            // 2 returned, the warning reports 2 and the loop applies the other 3.
            if (failedDomains.Count > 0)
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning,
                    0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                    failedDomains.Count);
            }

            // A clone whose value is null is skipped here, even though it was passed to Register.
            foreach (var pair in
                (from pair in hostsDict
                 where pair.Value != null && !failedDomains.Contains(pair.Value)
                 select pair))
            {
                ApplyRegisteredHost(pair.Key, pair.Value);
            }
        }

        private static void ApplyRegisteredHost(SnapshottedHost snapshottedHost, Host host)
        {
            // The snapshot entry is linked first. The status is then overwritten with Unknown,
            // whatever status the clone carried.
            snapshottedHost.RebuildPath(host);
            // Set status to unknown:
            host.NetStatus = NetworkStatus.Unknown;
        }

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
