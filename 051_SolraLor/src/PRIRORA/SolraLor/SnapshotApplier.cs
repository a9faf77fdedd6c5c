using System.Linq;

using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Domain registration restorer
    /// </summary>
    internal class SnapshotApplier
    {
        private readonly Snapshot snapshot;
        private readonly HostsResolver hostsResolver;

        private readonly SnapshottedHost[] snapshottedHosts;
        private readonly SnapshottedHostsRegisterer domainRegistrations;

        /// <summary>
        /// Hosts are resolved once here and shared by both the domain registrations and the
        /// permission restore.
        /// </summary>
        public SnapshotApplier(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            domainRegistrations = new SnapshottedHostsRegisterer(snapshottedHosts);
        }

        /// <summary>
        /// Restores the snapshot data to the network
        /// </summary>
        public void LoadConfiguration()
        {
            // Must register domains first so they are available when restoring tags and permissions
            domainRegistrations.RegisterResolvedHosts(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);

            // Restore connections
            RestoreConnections(CoreComponentsImporter.ConnectionsManager);

            // Restore permissions
            RestorePermissions(CoreComponentsImporter.PermissionsManager);

            // Restore tags last; some may only be referenced by domains set as owner
            RestoreTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        /// <summary>
        /// Updates all of the registered snapshotted hosts to match the snapshot data
        /// </summary>
        public void GenerateToolbar()
        {
            // Updates registered hosts first, then the domains manager step runs on the result.
            domainRegistrations.CheckSubDomains(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);

            domainRegistrations.RegisterUnresolvedHosts(CoreComponentsImporter.DomainsManager);
        }

        /// <summary>
        /// Restores the snapshotted connections to registry
        /// </summary>
        /// <param name="registry">The connections manager</param>
        private void RestoreConnections(ConnectionsManager registry)
        {
            registry.Register(snapshot.NetTable.Connections.ToArray());
        }

        /// <summary>
        /// Restores the snapshotted permissions to registry
        /// </summary>
        /// <param name="registry">The permissions manager</param>
        private void RestorePermissions(PermissionsManager registry)
        {
            foreach (Permission snapshottedPermission in snapshot.Permissions)
            {
                // Permission endpoints are mapped from snapshot addresses to the addresses now
                // registered.
                var appliesToAddress = hostsResolver.GetRegisteredAddress(snapshottedHosts, snapshottedPermission.AppliesTo);
                var targetAddresss = hostsResolver.GetRegisteredAddress(snapshottedHosts, snapshottedPermission.Target);
                registry.Register(snapshottedPermission.GetEquivalent(appliesToAddress, targetAddresss));
            }
        }

        /// <summary>
        /// Resolves the IDs and restores the snapshotted tags to registry
        /// </summary>
        /// <param name="registry">The global tags registry</param>
        /// <param name="table">The net table</param>
        private void RestoreTags(GlobalTagsRegistry registry, NetTable table)
        {
            // A snapshot without global tags leaves the registry untouched.
            if (snapshot.GlobalTags == null)
                return;

            registry.BatchBuildEmulator(snapshot.GlobalTags);
            // Hosts with null Tags count as having none; only GlobalTagReference tags are
            // resolved.
            registry.Lookup.ResolveReferences(from host in table.AllDomains from globTagRef in (host.Tags ?? Enumerable.Empty<ITag>()).OfType<GlobalTagReference>() select globTagRef);
        }
    }
}
