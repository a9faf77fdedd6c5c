using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Applies snapshotted hosts to the registered NetTable: non-local hosts get name, aliases and
    /// grouping; the local host only gets domains the specifier chooses.
    /// </summary>
    internal static class RegisteredHostsUpdater
    {
        internal static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");
        private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;
        private static readonly ISpecifiesSnapshotLoadOfLocalHost snapshotLoadOfLocalHost = SnapshotLoadOfLocalHostSpecifier.Instance;
        private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

        /// <summary>Updates registered hosts and loads domains associated with local host, if required.</summary>
        public static void UpdateRegisteredHostsRoutine(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (var s in snapshottedHosts)
                updateRegisteredHostsRoutine(s);
        }

        /// <summary>
        /// Updates snapshotted host in the <see cref="CoreComponentsImporter.NetTableProvider">registered</see> NetTable and loads registers domains,
        /// which <see cref="SnapshotLoadOfLocalHostSpecifier.Instance">specifier</see> indicates should be loaded.
        /// </summary>
        /// <remarks>
        /// <para lang="en">
        /// Specifically, it performs the following:
        /// <list type="number">
        /// <item>
        ///   <description>If the snapshotted host is NOT the local host, it:</description>
        ///   <list type="number">
        ///   <item>If the host's classification does not match the registered host's equivalent, writes an error to trace then omits the remaining steps.</item>
        ///   <item>Makes the newly resolved aliases a direct subset of those in the snapshot.</item>
        ///   <item>If the host has a grouping, update the nominated host's grouping appropriately.</item></list></item>
        /// <item><description>If the snapshotted host is the local host it:</description>
        ///   <list type="number">
        ///   <item>Loads registers any domains nominated</item></list>
        /// </item>
        /// </list>
        /// </para>
        /// </remarks>
        private static void updateRegisteredHostsRoutine(SnapshottedHost s)
        {
            var registeredHost = s.RegisteredHost;
            if (isLocalHost(registeredHost.Address.HostID)) { updateLocalHost(s); }
            else
            {
                // A classification mismatch skips this host only; the remaining hosts are still
                // updated.
                if (!hostsClassificationsMatch(registeredHost, s)) return;
                using (var writer = new NonLocalHostUpdater(s, netTable, domainsManager))
                    writer.UpdateRegisteredHostAccordingToRestoredSnapshot();
                traceSource.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", s.Host);
            }
        }

        private static void updateLocalHost(SnapshottedHost s)
        {
            var snapshottedHost = s.Host;
            // With no specifier, nothing is restored for the local host.
            if (snapshotLoadOfLocalHost == null)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", s);
                return;
            }
            var subDomains = snapshotLoadOfLocalHost.GetSubDomainsToLoadFromSnapshot(snapshottedHost);
            if (subDomains == null || subDomains.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", s);
                return;
            }
            // Deep clones are registered so the registered domains do not share objects with the
            // snapshot.
            var subDomainsClones = subDomains.DeepClones().ToArray();
            traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", s, subDomainsClones.Length);
            // Register returns the domains it could not register; failures are traced but do not
            // stop the update.
            var null_Domains = domainsManager.Register(subDomainsClones);
            if (null_Domains.Count > 0)
                traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", s, null_Domains.AsString(true));
        }

        private static bool isLocalHost(HostID hostId)
        {
            return hostId == netTable.LocalId;
        }

        private static bool hostsClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var registeredClassification = registeredHost.Classification;
            var snapshotClassification = snapshottedHost.Host.Classification;
            if (registeredClassification.Equals(snapshotClassification)) return true;
            traceSource.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                                                            snapshotClassification,             registeredClassification);
            return false;
        }
    }
}
