/*
 * Restores a snapshot into the core managers in two phases. The constructor resolves the
 * snapshot's hosts once, and both the hosts processor and the permission mapping work from that
 * one array. AddSelection runs the processor's DeployControl and then registers connections,
 * permissions and global tags. ShowTreeNode runs the processor's ClearServer with the given
 * updater and then AttachConnection.
 */
namespace SolraLor
{
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    internal class QueueCollectionGroupAttribute
    {
        public QueueCollectionGroupAttribute(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            hostsProcessor = new AspectConverterGroupAttribute(snapshottedHosts);
        }
        public void AddSelection(EmulatorTreeGroupAttribute updater)
        {
            // Host data goes in first, and connections, permissions and global tags follow in that
            // order.
            hostsProcessor.DeployControl(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            RegisterConnections(CoreComponentsImporter.ConnectionsManager);
            RegisterPermissions(CoreComponentsImporter.PermissionsManager);
            RegisterGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
        }
        public void ShowTreeNode(EmulatorTreeGroupAttribute updater)
        {
            hostsProcessor.ClearServer(updater, CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            hostsProcessor.AttachConnection(CoreComponentsImporter.DomainsManager);
        }
        private void RegisterConnections(ConnectionsManager connectionsManager)
        {
            connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray());
        }
        private void RegisterPermissions(PermissionsManager permissionsManager)
        {
            foreach (Permission permission in this.snapshot.Permissions)
            {
                // Each permission's AppliesTo and Target addresses are mapped from snapshot
                // addresses to registered ones. The permission registered is the equivalent built
                // from the mapped pair.
                Address registeredAddress = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.AppliesTo);
                Address registeredAddress2 = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.Target);
                permissionsManager.Register(permission.GetEquivalent(registeredAddress, registeredAddress2));
            }
        }
        private void RegisterGlobalTags(GlobalTagsRegistry globalTagsRegistry, PRIRORA.SolraLor.NetTable netTable)
        {
            // A null GlobalTags skips both the tag registration and the resolution of references.
            if (this.snapshot.GlobalTags == null)
            {
                return;
            }

            globalTagsRegistry.ShowActivator(this.snapshot.GlobalTags);
            // This runs after the snapshot's tags are passed to ShowActivator. It collects every
            // GlobalTagReference from all domains in the net table, and a domain with null Tags
            // contributes none.
            globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(d => d.Tags == null ? Enumerable.Empty<GlobalTagReference>() : d.Tags.OfType<GlobalTagReference>()));
        }
        private readonly Snapshot snapshot;
        private readonly HostsResolver hostsResolver;
        private readonly SnapshottedHost[] snapshottedHosts;
        private readonly AspectConverterGroupAttribute hostsProcessor;
    }
}
