/*
 * Loads the non-host parts of a snapshot into the live components through two calls,
 * LoadComponents and then CompleteLoad. The constructor resolves the snapshot's hosts once and
 * shares that array with the domains loader and with permission resolution. Both therefore map
 * snapshot addresses through the same resolution. LoadComponents runs the first domain step and
 * then registers connections, permissions, global tags and labelling systems, and CompleteLoad
 * finishes the domain work in two further steps.
 */
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using System.Linq;

namespace SolraLor
{
  internal class SnapshotComponentsLoader
  {
    private readonly PRIRORA.SolraLor.Snapshot snapshot;
    private readonly HostsResolver hostsResolver;
    private readonly SnapshottedHost[] snapshottedHosts;
    private readonly BuilderDictionaryActivityQueue domainsLoader;
    public SnapshotComponentsLoader (
      PRIRORA.SolraLor.Snapshot snapshot,
      HostsResolver hostsResolver)
    {
      this.snapshot = snapshot;
      this.hostsResolver = hostsResolver;

      // Hosts are resolved once here, and every later lookup uses this array rather than resolving
      // again.
      this.snapshottedHosts =
        hostsResolver.ResolveHostsInSnapshot (snapshot);
      this.domainsLoader =
        new BuilderDictionaryActivityQueue (
          this.snapshottedHosts);
    }

    public void LoadComponents ()
    {
      // This runs before the other registrations, so the tags step further down reads the net
      // table's domains after this call.
      this.domainsLoader.FreeCondition (
        CoreComponentsImporter.DomainsManager,
        CoreComponentsImporter.NetTableProvider.NetTable);

      RegisterConnections (CoreComponentsImporter.ConnectionsManager);
      RegisterPermissions (CoreComponentsImporter.PermissionsManager);
      RegisterGlobalTags (
        CoreComponentsImporter.GlobalTagsRegistry,
        CoreComponentsImporter.NetTableProvider.NetTable);
      LoadLabellingSystems (LabellingManager.Instance,
                  CoreComponentsImporter.NetTableProvider.NetTable);
    }

    public void CompleteLoad ()
    {
      this.domainsLoader.FindStore (
        CoreComponentsImporter.DomainsManager,
        CoreComponentsImporter.NetTableProvider.NetTable);

      this.domainsLoader.BuildAssistant (
        CoreComponentsImporter.DomainsManager);
    }

    private void RegisterConnections (
      ConnectionsManager connectionsManager)
    {
      connectionsManager.Register (
        this.snapshot.NetTable.Connections.ToArray ());
    }

    private void RegisterPermissions (
      PermissionsManager permissionsManager)
    {
      foreach (Permission permission in
        this.snapshot.Permissions)
      {
        // Both ends of each permission are translated from snapshot addresses to registered ones
        // before an equivalent permission is registered.
        Address appliesTo =
          this.hostsResolver.GetRegisteredAddress (
            this.snapshottedHosts,
            permission.AppliesTo);

        Address target =
          this.hostsResolver.GetRegisteredAddress (
            this.snapshottedHosts,
            permission.Target);

        permissionsManager.Register (
          permission.GetEquivalent (appliesTo, target));
      }
    }

    private void RegisterGlobalTags (
      GlobalTagsRegistry globalTagsRegistry,
      NetTable netTable)
    {
      if (this.snapshot.GlobalTags == null)
        return;

      // The registry is filled from the snapshot before its Lookup is used to resolve references.
      globalTagsRegistry.ClosePartition (
        this.snapshot.GlobalTags);

      GlobalTagsExtensions.ResolveReferences (
        globalTagsRegistry.Lookup,
        netTable.AllDomains
                .SelectMany (
                  (domain) => domain.Tags == null
                                ? Enumerable.Empty<GlobalTagReference> ()
                                            .ToArray ()
                                : domain.Tags
                                        .OfType<GlobalTagReference> ()));
    }

    private void LoadLabellingSystems (
      LabellingManager labellingManager,
      NetTable netTable)
    {
      if (this.snapshot.LabellingSystems == null)
        return;

      labellingManager.LoadSnapshot (
        this.snapshot.LabellingSystems, netTable);
    }
  }
}
