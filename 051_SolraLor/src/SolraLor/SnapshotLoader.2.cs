/*
 * Restores a snapshot into the core components in two calls. The constructor resolves the
 * snapshot's hosts once and wraps them in a table. Load applies that table to the domains manager
 * and net table, then registers connections, permissions, global tags and labelling systems in
 * that order. CompleteLoad runs the table's two remaining steps against the domains manager.
 */
namespace SolraLor;

using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

internal class SnapshotLoader
{
    private readonly Snapshot snapshot;
    private readonly HostsResolver hostsResolver;
    private readonly SnapshottedHost[] snapshottedHosts;
    private readonly MenuItemTable snapshottedHostTable;

    public SnapshotLoader(Snapshot snapshot, HostsResolver hostsResolver)
    {
        this.snapshot = snapshot;
        this.hostsResolver = hostsResolver;
        // Resolved once here, so the same array feeds the table and every permission lookup in
        // LoadPermissions.
        snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
        snapshottedHostTable = new MenuItemTable(snapshottedHosts);
    }

    public void Load()
    {
        snapshottedHostTable.ChangeOptions(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
        LoadConnections(CoreComponentsImporter.ConnectionsManager);
        LoadPermissions(CoreComponentsImporter.PermissionsManager);
        // Tag references are collected from the net table's domains as they stand at this point in
        // Load, after the table step has run.
        LoadGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
        LoadLabellingSystems(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
    }

    public void CompleteLoad()
    {
        snapshottedHostTable.ProcessTextFile(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
        snapshottedHostTable.BatchBuildPackage(CoreComponentsImporter.DomainsManager);
    }

    private void LoadConnections(ConnectionsManager connectionsManager)
    {
        connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
    }

    private void LoadPermissions(PermissionsManager permissionsManager)
    {
        foreach (var permission in snapshot.Permissions)
        {
            // Both ends of each snapshotted permission are mapped to registered addresses through
            // the resolved hosts before the equivalent permission is registered.
            var appliesTo = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.AppliesTo);
            var target = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.Target);
            permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
        }
    }

    private void LoadGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
    {
        // Missing global tags are skipped silently, and domains whose Tags is null contribute no
        // references.
        if (snapshot.GlobalTags == null)
        {
            return;
        }

        globalTagsRegistry.ProcessTemplate(snapshot.GlobalTags);
        globalTagsRegistry.Lookup.ResolveReferences(
            netTable.AllDomains.SelectMany(
                domain => domain.Tags == null
                              ? Enumerable.Empty<GlobalTagReference>()
                              : domain.Tags.OfType<GlobalTagReference>()));
    }

    private void LoadLabellingSystems(LabellingManager labellingManager, NetTable netTable)
    {
        // Missing labelling systems are skipped silently.
        if (snapshot.LabellingSystems == null)
        {
            return;
        }

        labellingManager.LoadSnapshot(snapshot.LabellingSystems, netTable);
    }
}
