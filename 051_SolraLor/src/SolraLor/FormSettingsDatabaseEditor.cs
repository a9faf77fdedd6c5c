/*
 * Applies each snapshotted host to the host already registered for it. Hosts whose registered ID
 * is the net table's local ID get only the sub-domains a specifier chooses to load from the
 * snapshot. Every other host must match its registered host's classification. If it does, a
 * WindowContextDatabaseEditor copies name, aliases, group and sequence numbers across. The net
 * table, domains manager and specifier are read once, when the type is initialised.
 */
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
    internal static class FormSettingsDatabaseEditor
    {
        internal static readonly SeverityTraceSource outputID = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// Captured at type initialisation, so later changes to the provider's NetTable are not
        /// seen here.
        /// </summary>
        private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

        private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

        private static readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

        public static void BatchBuildMemory(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (SnapshottedHost snapshottedHost in snapshottedHosts)
                UpdateRegisteredHost(snapshottedHost);
        }

        private static void UpdateRegisteredHost(SnapshottedHost snapshottedHost)
        {
            var registeredHost = snapshottedHost.RegisteredHost;
            // Hosts are split by registered ID, so a snapshot entry resolved to the local host
            // never goes through the classification check.
            if (IsLocalHost(registeredHost.Address.HostID))
            {
                UpdateLocalHost(snapshottedHost);
            }
            else
            {
                // A classification mismatch skips this host only; the loop in BatchBuildMemory
                // carries on with the rest.
                if (!ClassificationsMatch(registeredHost, snapshottedHost))
                    return;
                using (WindowContextDatabaseEditor clientNameUpater = new WindowContextDatabaseEditor(snapshottedHost, netTable, domainsManager))
                    clientNameUpater.ListIconAndExtractControl();
                outputID.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
            }
        }

        private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            var host = snapshottedHost.Host;
            // Without a specifier nothing is restored for the local host, and that is not treated
            // as an error.
            if (localHostSpecifier == null)
            {
                outputID.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
            }
            else
            {
                var domainsToLoadFromSnapshot = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
                // A null result and an empty result are handled alike: nothing is loaded.
                if (domainsToLoadFromSnapshot == null || domainsToLoadFromSnapshot.Count == 0)
                {
                    outputID.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
                }
                else
                {
                    // The output of DeepClones is registered rather than the specifier's own
                    // domain objects. It is materialised so the count can be logged.
                    var array = domainsToLoadFromSnapshot.DeepClones().ToArray();
                    outputID.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, array.Length);
                    var list = domainsManager.Register(array);
                    // Register returns the domains that failed. An empty list means all succeeded,
                    // for example 3 nominated and 0 failed.
                    if (list.Count <= 0)
                        return;
                    outputID.TraceEvent(TraceEventType.Error, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, list.AsString(true, false, " "));
                }
            }
        }

        /// <summary>
        /// Uses the net table captured at type initialisation.
        /// </summary>
        private static bool IsLocalHost(HostID hostId) => hostId == netTable.LocalId;

        private static bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var classification1 = registeredHost.Classification;
            var classification2 = snapshottedHost.Host.Classification;
            // On mismatch the snapshotted value is logged first, then the registered one.
            if (classification1.Equals(classification2))
                return true;
            outputID.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", classification2, classification1);
            return false;
        }
    }
}
