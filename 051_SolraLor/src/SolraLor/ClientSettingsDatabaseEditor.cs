/*
 * Restores a loaded snapshot into the running core components. The constructor resolves the
 * snapshot's hosts once, and the resolved array is shared by the device-stream editor and by
 * permission registration. BatchBuildMemory writes the hosts into the domains manager and net
 * table first. It then registers connections, permissions and global tags from the snapshot.
 * JoinCondition runs the device-stream editor's other two steps against the same hosts.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class ClientSettingsDatabaseEditor
    {
        private readonly Snapshot snapshot;

        private readonly HostsResolver hostsResolver;

        private readonly SnapshottedHost[] snapshottedHosts;

        private readonly DeviceStreamDatabaseEditor snapshottedHostsUpdater;

        public ClientSettingsDatabaseEditor(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            // Resolved once here and reused, so every later step maps snapshot hosts to the same
            // registered hosts.
            snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            snapshottedHostsUpdater = new DeviceStreamDatabaseEditor(snapshottedHosts);
        }

        public void BatchBuildMemory()
        {
            // Hosts are inserted before the registrations below, so permissions and tag references
            // can find their registered addresses and domains.
            snapshottedHostsUpdater.InsertXmlFile(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            RegisterConnections(CoreComponentsImporter.ConnectionsManager);
            RegisterPermissions(CoreComponentsImporter.PermissionsManager);
            RegisterGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        public void JoinCondition()
        {
            snapshottedHostsUpdater.ExtractControl(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            snapshottedHostsUpdater.EnableQueue(CoreComponentsImporter.DomainsManager);
        }

        private void RegisterConnections(ConnectionsManager connectionsManager)
        {
            // Connections are registered exactly as the snapshot holds them, with no address
            // translation.
            connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
        }

        private void RegisterPermissions(PermissionsManager permissionsManager)
        {
            // Both addresses of each permission are translated from snapshot addresses to
            // registered ones, and GetEquivalent builds the permission that is registered.
            foreach (Permission sourcePermission in snapshot.Permissions)
            {
                Address registeredAddress1 = hostsResolver.GetRegisteredAddress(snapshottedHosts, sourcePermission.AppliesTo);
                Address registeredAddress2 = hostsResolver.GetRegisteredAddress(snapshottedHosts, sourcePermission.Target);
                permissionsManager.Register(sourcePermission.GetEquivalent(registeredAddress1, registeredAddress2));
            }
        }

        private void RegisterGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            // A snapshot without global tags leaves the registry and all domain tags unchanged.
            if (snapshot.GlobalTags == null)
                return;
            // Tags are handed to the registry before references are resolved, so the lookup below
            // can see them.
            globalTagsRegistry.TestEmulator(snapshot.GlobalTags);
            // Only GlobalTagReference entries in each domain's Tags take part; a domain whose Tags
            // is null adds nothing.
            GlobalTagsExtensions.ResolveReferences(globalTagsRegistry.Lookup,
                netTable.AllDomains.SelectMany(domain => domain.Tags == null
                    ? Enumerable.Empty<GlobalTagReference>()
                    : domain.Tags.OfType<GlobalTagReference>()));
        }
    }
}
