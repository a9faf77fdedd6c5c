/*
 * Applies resolved snapshotted hosts to their registered hosts, one host at a time. The local host
 * takes its own path: a specifier picks which of its sub-domains to take from the snapshot, and
 * deep clones of those are registered. Every other host is updated only when its classification
 * equals the snapshot's, through a BookmarkTreeEditorSerializer created and disposed per host. The
 * net table, domains manager and specifier are read into static fields when the class is first
 * used. Classification mismatches and failed registrations are traced through parentUri rather
 * than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
namespace SolraLor
{
    internal static class PageInvokerEditorSerializer
    {
        #region fields

        internal static readonly PRIRORA.Severity.SeverityTraceSource parentUri = new PRIRORA.Severity.SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// Captured at type initialisation as static readonly, so this class keeps using that first
        /// net table reference for all later calls.
        /// </summary>
        private static readonly PRIRORA.SolraLor.NetTable netTable = PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable;

        private static readonly PRIRORA.SolraLor.Snapshotting.ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier =
            PRIRORA.SolraLor.Snapshotting.SnapshotLoadOfLocalHostSpecifier.Instance;

        private static readonly PRIRORA.SolraLor.Domains.DomainsManager domainsManager = PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager;

        #endregion


        #region Methods

        public static void LoadMenu(IEnumerable<PRIRORA.SolraLor.Snapshotting.SnapshottedHost> snapshottedHosts)
        {
            // Hosts are handled in enumeration order; a host rejected for its classification does
            // not stop the ones after it.
            foreach (var host in snapshottedHosts) UpdateRegisteredHost(host);
        }

        private static void UpdateRegisteredHost(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost)
        {
            var registeredHost = snapshottedHost.RegisteredHost;

            // The local-host test comes before the classification test, so the local host is never
            // rejected for a mismatch and never goes through the name, alias, group and endpoint
            // updater.
            if (IsLocalHost(registeredHost.Address.HostID))
            {
                UpdateLocalHost(snapshottedHost);
                return;
            }

            // A mismatch aborts only this host's update; ClassificationsMatch has already traced
            // the error with both values.
            if (!ClassificationsMatch(registeredHost, snapshottedHost)) return;

            // The using block disposes the updater right after the update, which clears its
            // references to the snapshot, net table and domains manager.
            using (var hostUpdater = new BookmarkTreeEditorSerializer(snapshottedHost, netTable, domainsManager))
                hostUpdater.CheckSolutionAndReplaceBuilder();

            parentUri.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
        }

        private static void UpdateLocalHost(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost)
        {
            var snapshotHost = snapshottedHost.Host;

            // With no specifier, no snapshot data at all is restored for the local host.
            if (localHostSpecifier == null)
            {
                parentUri.TraceEvent(System.Diagnostics.TraceEventType.Information,
                              0,
                              "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                              snapshottedHost);
                return;
            }

            var domainsToLoadFromSnapshot
                = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(snapshotHost);
            // Null and empty are treated alike: nothing is registered and only an information
            // trace is written.
            if ((domainsToLoadFromSnapshot == null) || (domainsToLoadFromSnapshot.Count == 0))
            {
                parentUri.TraceEvent(System.Diagnostics.TraceEventType.Information,
                              0,
                              "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                              snapshottedHost);
                return;
            }

            // Deep clones are registered, so the registered domains are separate objects from
            // those held by the snapshot host.
            var toRegister = domainsToLoadFromSnapshot.DeepClones().ToArray();
            parentUri.TraceEvent(System.Diagnostics.TraceEventType.Information,
                          0,
                          "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                          snapshottedHost,
                          toRegister.Length);

            // Register returns the domains it could not register; a non-empty result is traced as
            // an error, but the method still returns normally and the other domains stay
            // registered.
            var unregisteredDomains = domainsManager.Register(toRegister);
            if (unregisteredDomains.Count > 0)
            {
                parentUri.TraceEvent(System.Diagnostics.TraceEventType.Error,
                              0,
                              "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                              snapshottedHost,
                              unregisteredDomains.AsString(true));
            }
        }

        private static bool IsLocalHost(PRIRORA.SolraLor.HostID hostId) => hostId == netTable.LocalId;

        private static bool ClassificationsMatch(Host registeredHost,
                                 PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost)
        {
            var registeredClassification = registeredHost.Classification;
            var snapshottedClassification = snapshottedHost.Host.Classification;

            // Equal classifications let the update go ahead; otherwise both values are traced and
            // false is returned.
            if (registeredClassification.Equals(snapshottedClassification)) return true;

            parentUri.TraceEvent(System.Diagnostics.TraceEventType.Error,
                          0,
                          "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                          snapshottedClassification,
                          registeredClassification);
            return false;
        }

        #endregion
    }
}
