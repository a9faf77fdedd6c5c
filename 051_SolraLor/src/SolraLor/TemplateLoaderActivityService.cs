/*
 * Brings registered hosts up to date from snapshotted hosts, visiting them one at a time. The
 * local host, recognised by its HostID matching the net table's ClearImageAndClonePane value,
 * receives only the domains that an optional ISpecifiesSnapshotLoadOfLocalHost nominates. Every
 * other host is updated through ConnectionStreamActivityService, but only when its classification
 * equals the snapshotted one. Classification mismatches and domain registration failures are
 * logged and skipped, not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class TemplateLoaderActivityService
    {
        internal static readonly SeverityTraceSource categoryHeader = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        private readonly NetTable netTable;
        private readonly DomainsManager domainsManager;
        private readonly HostsManager hostsManager;
        /// <summary>
        /// Null when no specifier is exported, because of AllowDefault; restoring the local host is
        /// then skipped.
        /// </summary>
        private readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier;

        [ImportingConstructor]
        private TemplateLoaderActivityService(StubResolverActivityService netTableProvider, DomainsManager domainsManager, HostsManager hostsManager, [Import(AllowDefault = true)]  ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier)
        {
            this.domainsManager = domainsManager;
            this.hostsManager = hostsManager;
            // The net table is read from the provider once here and kept for every later update.
            this.netTable = netTableProvider.LoadActivity;
            this.localHostSpecifier = localHostSpecifier;
        }

        /// <summary>
        /// Hosts are processed in enumeration order; an exception from one host ends the loop.
        /// </summary>
        public void CloseStub(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (SnapshottedHost snapshottedHost in snapshottedHosts)
            {
                this.UpdateHost(snapshottedHost);
            }
        }

        private void UpdateHost(SnapshottedHost snapshottedHost)
        {
            Host host = snapshottedHost.RegisteredHost;
            // The local test uses the registered host's ID, while UpdateLocalHost hands the
            // snapshot's Host to the specifier.
            if (this.IsLocalHost(host.Address.HostID))
            {
                this.UpdateLocalHost(snapshottedHost);
                return;
            }

            // A mismatch skips the host entirely, so its name, aliases and grouping stay as
            // registered.
            if (!this.ClassificationsMatch(host, snapshottedHost))
            {
                return;
            }

            // The updater is disposed right after use, and the success message is written only
            // once it returns.
            using (var c = new ConnectionStreamActivityService(snapshottedHost, this.netTable, this.domainsManager))
            {
                c.OrderViewAndClonePane();
            }
            categoryHeader.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
        }

        private void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            Host host = snapshottedHost.Host;

            if (this.localHostSpecifier == null)
            {
                categoryHeader.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
                return;
            }

            // The specifier decides per host which subdomains to take from the snapshot; a null or
            // empty result restores nothing.
            var domainsToReloadFromSnapshot = this.localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
            if (domainsToReloadFromSnapshot == null || domainsToReloadFromSnapshot.Count == 0)
            {
                categoryHeader.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                    snapshottedHost);
                return;
            }

            // Deep clones are registered, so the DomainsManager does not share the Domain objects
            // returned by the specifier.
            Domain[] overridingDomains = domainsToReloadFromSnapshot.DeepClones().ToArray();
            categoryHeader.TraceEvent(
                TraceEventType.Information,
                0,
                "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                snapshottedHost,
                overridingDomains.Length);

            // Any domains returned as failed are logged together in one error message and not
            // retried.
            var failedDomains = this.domainsManager.Register(overridingDomains);
            if (failedDomains.Count > 0)
            {
                categoryHeader.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                    snapshottedHost,
                    failedDomains.AsString(true, false, " "));
            }
        }

        private Boolean IsLocalHost(HostID hostID)
        {
            // Compares with the == operator against the local host ID held by the net table.
            return hostID == this.netTable.ClearImageAndClonePane;
        }

        /// <summary>
        /// Compares with Equals called on the registered host's classification; on a mismatch it
        /// logs both values and returns false.
        /// </summary>
        private Boolean ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            Classification registeredHostClassification = registeredHost.Classification;
            Classification snapshottedHostClassification = snapshottedHost.Host.Classification;
            if (registeredHostClassification.Equals(snapshottedHostClassification))
            {
                return true;
            }

            categoryHeader.TraceEvent(
                TraceEventType.Error,
                0,
                "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                snapshottedHostClassification,
                registeredHostClassification);

            return false;
        }
    }
}
