/*
 * Applies each resolved snapshotted host to its registered counterpart, one host at a time. The
 * local host is handled on its own path: only the sub-domains that a specifier nominates are
 * registered with the domains manager. Any other host is updated only when its classification
 * matches the registered one. A StreamToken then loads its name, aliases, group and domains and is
 * disposed straight afterwards. The net table, local-host specifier and domains manager are
 * captured once in static fields and shared by every call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class GroupScope
    {
        #region Class-Scope Fields

        /// <summary>
        /// Every outcome is traced here: skipped local host, nominated domain count, registration
        /// errors, classification mismatch and successful update.
        /// </summary>
        internal static readonly SeverityTraceSource parentTimer
            = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");
        
        // We don't want processing to be interrupted by lock-down of components, so these are fixed for the updater's lifetime.
        private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;
        /// <summary>
        /// A null specifier means no snapshot data is restored for the local host. UpdateLocalHost
        /// checks for this case before doing anything else.
        /// </summary>
        private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;
        private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

        #endregion

        #region Methods

        /// <summary>
        /// Updates the registered hosts.
        /// </summary>
        /// <param name="snapshottedHosts">The snapshotted snapshottedHosts.</param>
        public static void SearchResource(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Hosts are processed in enumeration order. A classification mismatch or a domain
            // registration error affects only that host. An exception thrown by any update ends
            // the loop for all remaining hosts.
            foreach (var snapshottedHost in snapshottedHosts)
                UpdateRegisteredHost(snapshottedHost);

        }

        private static void UpdateRegisteredHost(SnapshottedHost snapshottedHost)
        {
            var registeredHost = snapshottedHost.RegisteredHost;

            // If local host...
            if (IsLocalHost(registeredHost.Address.HostID))
            {
                // Update local host name
                UpdateLocalHost(snapshottedHost);
            }
            else
            {
                // If classification different, abort
                if (!ClassificationsMatch(registeredHost, snapshottedHost))
                    return;

                // The StreamToken constructor throws ArgumentException if the snapshotted host has
                // a null Host or is unresolved. Disposing the token right after EnableReference
                // clears its references to the host, net table and domains manager.
                using (var l = new StreamToken(snapshottedHost, netTable, domainsManager))
                    l.EnableReference();

                // The success message is written only when no exception escaped the load.
                parentTimer.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Updated registered host with host \"{0}\" recovered from snapshot.",
                    snapshottedHost.Host);
            }
        }

        private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            var host = snapshottedHost.Host;
            if (localHostSpecifier == null)
            {
                parentTimer.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $@"{nameof(UpdateLocalHost)}({snapshottedHost}): Not restoring any snapshot data for local host.");
                return;
            }
            // Both a null result and an empty result end here with an Information trace, and
            // nothing is registered.
            var topLevelToLoadFromSnapshot = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
            if (topLevelToLoadFromSnapshot == null || topLevelToLoadFromSnapshot.Count == 0)
            {
                parentTimer.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $@"{nameof(UpdateLocalHost)}({snapshottedHost}): Specifier has specified no domains to be loaded from snapshot.");
                return;
            }

            // ToArray fixes the sequence, so the count that is logged and the set that is
            // registered are the same.
            var loadedDnClone =
                topLevelToLoadFromSnapshot.DeepClones().ToArray();
            parentTimer.TraceEvent(
                TraceEventType.Information,
                0,
                $@"{nameof(UpdateLocalHost)}({snapshottedHost}): Specifier has nominated {loadedDnClone.Length} domains to be loaded.");

            // Register returns a collection of errors. If the collection is not empty it is logged
            // at Error level but not thrown, so the remaining hosts are still processed.
            var errors = domainsManager.Register(loadedDnClone);
            if (errors.Count > 0)
                parentTimer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    $"{nameof(UpdateLocalHost)}({snapshottedHost}): Failed to register one or more domains:\n{errors.AsString(true, false, " ")}");
        }

        private static bool IsLocalHost(HostID hostId)
        {
            // The comparison is made against the LocalId of the net table captured in the static
            // field.
            return hostId == netTable.LocalId;
        }

        private static bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var thisClass = registeredHost.Classification;
            var snapshotClass = snapshottedHost.Host.Classification;
            // On a mismatch an error is logged and false is returned, which leaves the registered
            // host completely untouched.
            if (thisClass.Equals(snapshotClass))
                return true;

            parentTimer.TraceEvent(
                TraceEventType.Error,
                0,
                $@"Classification ""{snapshotClass}"" of snapshotted host does not match registered ""{thisClass}"", so aborting update.");
            return false;
        }

        #endregion
    }
}
