using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Updates the registered snapshotted hosts with new data
    /// </summary>
    internal static class PathResolverConditionSet
    {
        internal static readonly SeverityTraceSource wrapperLength = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// Gets the net table
        /// </summary>
        private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

        /// <summary>
        /// Gets the specifier of which local host data to load from snapshot
        /// </summary>
        private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

        /// <summary>
        /// Gets the domains manager
        /// </summary>
        private static readonly Domains.DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

        /// <summary>
        /// Updates the registered snapshotted hosts with new data available from a registered snapshotted hosts
        /// </summary>
        /// <param name="snapshottedHosts">The snapshotted hosts with new data</param>
        public static void OpenIcon(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (SnapshottedHost hostToUpdate in snapshottedHosts)
                UpdateRegisteredHost(hostToUpdate);
        }

        /// <summary>
        /// Updates the registered snapshotted host with new data available from a new snapshotted hosts
        /// </summary>
        /// <param name="hostToUpdate">Snapshotted host with new data</param>
        private static void UpdateRegisteredHost(SnapshottedHost hostToUpdate)
        {
            Domains.Host registeredHost = hostToUpdate.RegisteredHost;

            // The local host takes its own path, restoring only the chosen sub-domains, with no
            // name, alias or group update.
            bool enableLognet = IsLocalHost(registeredHost.Address.HostID);
            if ( enableLognet == true ) {
                UpdateLocalHost(hostToUpdate);
                return;
            }

            // A classification mismatch stops the update for this host alone; the rest in the loop
            // still go ahead.
            bool registeredHostWasUpdated = ClassificationMatches(registeredHost, hostToUpdate);
            if (!registeredHostWasUpdated) {
                // Cancel now as error has already been traced
                return;
            }

            using (var updater = new BookmarkTypeConditionSet(hostToUpdate, netTable, domainsManager))
                updater.ConnectProcessAndPublishAssistant();

            wrapperLength.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", hostToUpdate.Host);
        }

        /// <summary>
        /// Updates the local host
        /// </summary>
        /// <param name="snapshottedHost">Snapshotted host</param>
        private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            SolraLor.Domains.Host host = snapshottedHost.Host;

            // A null specifier means no snapshot data is restored for the local host.
            if (localHostSpecifier == null)
            {
                wrapperLength.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
                return;
            }
            HashSet<SolraLor.Domains.Domain> subDomainsToRestore = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
            // Null and empty sets are treated alike: nothing to restore.
            if (subDomainsToRestore == null || subDomainsToRestore.Count == 0)
            {
                wrapperLength.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
                return;
            }
            // Deep-cloned so the registered domains do not share objects with the snapshot.
            SolraLor.Domains.Domain[] subDomainsToRestoreArr = subDomainsToRestore.DeepClones().ToArray();
            wrapperLength.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, subDomainsToRestoreArr.Length);
            // Register returns the domains that failed, which are logged and not retried.
            List<Domains.Domain> failed = domainsManager.Register(subDomainsToRestoreArr);
            if ( failed.Count > 0 ) {
                wrapperLength.TraceEvent(TraceEventType.Error, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, failed.AsString(true, false, " "));
            }
        }

        /// <summary>
        /// Determines whether the host ID is of the local host
        /// </summary>
        /// <param name="id">The host ID</param>
        /// <returns><see langword="true"/> if the host ID is of the local host, otherwise <see langword="false"/></returns>
        private static bool IsLocalHost(HostID id)
        {
            return id == netTable.LocalId;
        }

        /// <summary>
        /// Updates the classification of the registered host to match the snapshotted host
        /// </summary>
        /// <param name="registeredHost">The registered host</param>
        /// <param name="snapshottedHost">The snapshotted host</param>
        /// <returns><see langword="true"/> if the registered host was updated, otherwise <see langword="false"/></returns>
        private static bool ClassificationMatches(SolraLor.Domains.Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var nameInfo = registeredHost.Classification;
            var nameInfoFromSnapshot = snapshottedHost.Host.Classification;

            // Exact equality is required; any difference aborts the update of this host.
            if (nameInfo.Equals(nameInfoFromSnapshot))
                return true;

            wrapperLength.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", nameInfoFromSnapshot, nameInfo);

            return false;
        }
    }
}
