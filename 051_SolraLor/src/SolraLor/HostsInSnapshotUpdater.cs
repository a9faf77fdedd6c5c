/*
 * Applies a snapshot's contents to the live components obtained from CoreComponentsImporter and
 * LabellingManager. The constructor resolves the snapshot's hosts once, and that array feeds both
 * the DomainUpdater and the address translation in UpdatePermissions. UpdateEverythingRoutine
 * applies domains, connections, permissions, global tags and labelling in that order.
 * UpdateRegisteredHosts is a separate entry point that updates only the registered hosts and the
 * local host.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>Performs automated update of Io-Net's data structures from an <see cref="Snapshot"/>.</summary>
    internal class HostsInSnapshotUpdater
    {
        private readonly Snapshot snapshot;
        private readonly HostsResolver hostsResolver;
        private readonly SnapshottedHost[] snapshottedHosts;
        private readonly DomainUpdater domainUpdater;

        public HostsInSnapshotUpdater(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            this.snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            this.domainUpdater = new DomainUpdater(snapshottedHosts);
        }

        /// <summary>Update everything.</summary>
        public void UpdateEverythingRoutine()
        {
            // Domains go first because UpdateTags later resolves tag references across
            // netTable.AllDomains as they stand after this step.
            this.domainUpdater.UpdateDomains(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            UpdateConnections(CoreComponentsImporter.ConnectionsManager);
            UpdatePermissions(CoreComponentsImporter.PermissionsManager);
            UpdateTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
            UpdateLabelling(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        public void UpdateRegisteredHosts()
        {
            this.domainUpdater.UpdateRegisteredHosts(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            this.domainUpdater.UpdateLocalHost(CoreComponentsImporter.DomainsManager);
        }

        private void UpdateConnections(ConnectionsManager connectionsManager)
        {
            connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray());
        }

        private void UpdatePermissions(PermissionsManager permissionsManager)
        {
            foreach (var permission in this.snapshot.Permissions)
            {
                // Both ends of each permission are translated to registered addresses before an
                // equivalent permission is registered; an empty permission list registers nothing.
                var appliesTo = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.AppliesTo);
                var target = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.Target);
                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }

        private void UpdateTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            // A snapshot without global tags leaves the registry and any existing references
            // untouched.
            if (this.snapshot.GlobalTags == null) return;
            globalTagsRegistry.Register(this.snapshot.GlobalTags);
            // Domains whose Tags is null add no references instead of throwing.
            globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(d => d.Tags?.OfType<GlobalTagReference>() ?? Enumerable.Empty<GlobalTagReference>()));
        }

        private void UpdateLabelling(LabellingManager labellingManager, NetTable netTable)
        {
            // Follows the same null rule as UpdateTags: no labelling systems means no change.
            if (this.snapshot.LabellingSystems == null) return;
            labellingManager.LoadSnapshot(this.snapshot.LabellingSystems, netTable);
        }
    }
}
