/*
 * Applies the hosts recovered from a snapshot to the live register, one host at a time. The local
 * host is handled apart: only sub-domains that a load specifier nominates are registered with the
 * domains manager. Every other host is updated through an AspectResolverDirectoryManager, but only
 * when its registered classification equals the snapshotted one. Classification mismatches and
 * domain registration errors are traced rather than thrown, so such hosts do not stop the loop.
 */
namespace SolraLor
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.Severity;

    using PRIRORA.UtilsLib;

    internal static class ToolboxScopeDirectoryManager
    {
        #region Static Fields

        internal static readonly SeverityTraceSource captionID = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// These dependencies are read once, when the type is first used, and never refreshed, so
        /// CoreComponentsImporter must be ready before any method here is called.
        /// </summary>
        private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

        /// <summary>
        /// May be null; UpdateLocalHost then restores nothing for the local host.
        /// </summary>
        private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostLoadSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

        private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Update domains to contain hosts recovered from snapshot.
        /// </summary>
        /// <param name="snapshottedHosts">
        ///     The snapshotted hosts.
        /// </param>
        public static void DisconnectEditor(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Hosts are processed in enumeration order; an exception from one host, such as an
            // unresolved host rejected by the AspectResolverDirectoryManager constructor, ends the
            // loop for the rest.
            foreach (var snapshottedHost in snapshottedHosts)
            {
                ToolboxScopeDirectoryManager.UpdateHost(snapshottedHost);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Updates the register to contain host recovered from snapshot.
        /// </summary>
        /// <param name="snapshottedHost">
        ///     The snapshotted host.
        /// </param>
        private static void UpdateHost(SnapshottedHost snapshottedHost)
        {
            var registeredHost = snapshottedHost.RegisteredHost;
            // The local host never passes through the name, alias and group update below; it only
            // gains the sub-domains the specifier selects.
            if (ToolboxScopeDirectoryManager.IsLocalHost(registeredHost.Address.HostID))
            {
                ToolboxScopeDirectoryManager.UpdateLocalHost(snapshottedHost);
                return;
            }

            // E.g. a registered host whose classification differs from its snapshotted counterpart
            // is traced as an error and skipped, and the success trace below is not written.
            if (!ToolboxScopeDirectoryManager.ClassificationsMatch(registeredHost, snapshottedHost))
            {
                return;
            }

            // Disposed at once after use so it drops its references to the host, net table and
            // domains manager.
            using (var hostsUpdater = new AspectResolverDirectoryManager(snapshottedHost, ToolboxScopeDirectoryManager.netTable, ToolboxScopeDirectoryManager.domainsManager))
            {
                hostsUpdater.HideSolutionAndReplaceDomain();
            }

            ToolboxScopeDirectoryManager.captionID.TraceEvent(
                TraceEventType.Information,
                0,
                "Updated registered host with host \"{0}\" recovered from snapshot.",
                snapshottedHost.Host);
        }

        /// <summary>
        ///     Updates the register with the domains that are contained in snapshot such that they are available after
        ///     re-start.
        /// </summary>
        /// <param name="snapshottedHost">
        ///     The snapshotted host.
        /// </param>
        private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            var localHost = snapshottedHost.Host;

            if (ToolboxScopeDirectoryManager.localHostLoadSpecifier == null)
            {
                ToolboxScopeDirectoryManager.captionID.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                    snapshottedHost);
                return;
            }

            var subDomains = ToolboxScopeDirectoryManager.localHostLoadSpecifier.GetSubDomainsToLoadFromSnapshot(localHost);
            // Null and empty both mean nothing to load and are traced the same way.
            if (subDomains == null || subDomains.Count == 0)
            {
                ToolboxScopeDirectoryManager.captionID.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                    snapshottedHost);
                return;
            }

            // ToArray materialises the domains once, so the traced count matches the set passed to
            // Register.
            var specifiedDomains = subDomains.DeepClones().ToArray();
            ToolboxScopeDirectoryManager.captionID.TraceEvent(
                TraceEventType.Information,
                0,
                "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                snapshottedHost,
                specifiedDomains.Length);

            var registrationErrors = ToolboxScopeDirectoryManager.domainsManager.Register(specifiedDomains);
            // Errors are only traced; the method returns normally and DisconnectEditor moves on to
            // the next host.
            if (registrationErrors.Count > 0)
            {
                ToolboxScopeDirectoryManager.captionID.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                    snapshottedHost,
                    registrationErrors.AsString(true, false, " "));
            }
        }

        /// <summary>
        ///     If the host ID is the local host ID.
        /// </summary>
        /// <param name="hostId">
        ///     The host ID.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        private static bool IsLocalHost(HostID hostId)
        {
            return hostId == ToolboxScopeDirectoryManager.netTable.LocalId;
        }

        /// <summary>
        ///     Whether the snapshotted host and the registered host are of the same type.
        /// </summary>
        /// <param name="registeredHost">
        ///     The registered host.
        /// </param>
        /// <param name="snapshottedHost">
        ///     The snapshotted host.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        private static bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var registeredClassification = registeredHost.Classification;

            var snapshotClassification = snapshottedHost.Host.Classification;

            if (registeredClassification.Equals(snapshotClassification))
            {
                return true;
            }

            ToolboxScopeDirectoryManager.captionID.TraceEvent(
                TraceEventType.Error,
                0,
                "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                snapshotClassification,
                registeredClassification);
            // A false result makes UpdateHost return without touching the host.
            return false;
        }

        #endregion
    }
}
