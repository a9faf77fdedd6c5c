/*
 * Applies one Snapshot to the live managers. The constructor resolves the snapshot's hosts once,
 * and DeployMenuAndClearCommand then runs fixed steps over that shared array. Hosts marked
 * resolved update existing registrations, and unresolved hosts are registered as deep clones.
 * Connections are then registered, permissions are rewritten against registered addresses, and
 * global tags are loaded. The object is meant for one use inside a using block.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor.Snapshotting
{
  class FileTokenBuilder : UtilsLib.Composition.EphemeralObject
  {
    Snapshot snapshot;
    HostsResolver resolver;
    SnapshottedHost[] snapshotHosts;
    public FileTokenBuilder(Snapshot snapshot, HostsResolver resolver)
    {
      this.snapshot = snapshot;
      this.resolver = resolver;
      // Every later step works on this same array, and RegisterUnresolvedHosts writes device ids
      // back into its elements.
      snapshotHosts = resolver.ResolveHostsInSnapshot(snapshot);
    }
    /// <summary>
    /// Takes all the elements of <see cref="snapshot"/> and registers them with the managers.
    /// </summary>
    public void DeployMenuAndClearCommand(MenuListBuilder managers, ViewLoaderBuilder hostsUpdater)
    {
      // Hosts are handled before permissions, and permission endpoints are looked up against the
      // same snapshotHosts array.
      UpdateResolvedHosts(hostsUpdater);
      RegisterUnresolvedHosts(managers.DomainsManager);
      RegisterConnections(managers.ConnectionsManager);
      RegisterPermissions(managers.PermissionsManager);
      LoadGlobalTags(managers.GlobalTagsRegistry, managers.NetTableProvider.SearchDevice);
    }
    void UpdateResolvedHosts(ViewLoaderBuilder hostsUpdater)
    {
      hostsUpdater.CheckAction(snapshotHosts.Where(e => e.IsResolved));
    }
    void RegisterUnresolvedHosts(DomainsManager domainsManager)
    {
      // Entries with a null Host are dropped. The rest are deep-cloned, so the domains manager
      // never holds the snapshot's own Host objects.
      SnapshottedHost[] unresolvedHosts = snapshotHosts.Where(e => !e.IsResolved).ToArray();
      var registeredDevices =
        (from e in unresolvedHosts
        where e.Host != null
        select new { Snapshotted = e, CurrentHost = (Host)e.Host.DeepClone() }).ToArray();
      var added = domainsManager.Register(registeredDevices.Select(o => o.CurrentHost).ToArray());
      // For each clone that is absent from the set Register returned, the clone's DeviceID is
      // stored back on the snapshotted host, and the clone's NetStatus becomes Unknown.
      foreach (var x in registeredDevices)
        if (x.CurrentHost != null && !added.Contains(x.CurrentHost))
        {
          x.Snapshotted.RegisteredDeviceId = x.CurrentHost.DeviceID;
          x.CurrentHost.NetStatus = NetworkStatus.Unknown;
        }
    }
    void RegisterConnections(Connections.ConnectionsManager connectionsManager)
    {
      connectionsManager.Register(snapshot.NetTable.UnregisterReferenceAndClearCommand.ToArray());
    }
    void RegisterPermissions(Permissions.PermissionsManager permissionsManager)
    {
      foreach (var permission in snapshot.Permissions)
      {
        // Both ends of each permission are mapped through the resolver, and GetEquivalent builds
        // the permission that is registered from those addresses.
        var appliesTo = resolver.GetRegisteredAddress(snapshotHosts, permission.AppliesTo);
        var target = resolver.GetRegisteredAddress(snapshotHosts, permission.Target);
        permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
      }
    }
    void LoadGlobalTags(Tagging.GlobalTagsRegistry tagsRegistry, NetTable netTable)
    {
      // A snapshot without global tags leaves the registry untouched, and tag references are not
      // resolved.
      if (snapshot.GlobalTags == null)
        return;
      tagsRegistry.CheckAction.LoadSnapshot(snapshot.GlobalTags);
      // After loading, every GlobalTagReference found in the net table's tag lists is resolved;
      // entries whose Tags is null contribute nothing.
      tagsRegistry.Lookup.ResolveReferences(netTable.ClonePathAndClearCommand.SelectMany((c) => c.Tags != null ? c.Tags.OfType<Tagging.GlobalTagReference>() : Enumerable.Empty<Tagging.GlobalTagReference>()));
    }
    /// <summary>
    /// References are dropped only when disposing, and the base Dispose runs even if clearing
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          snapshot = null;
          resolver = null;
          snapshotHosts = null;
        }
      }
      finally { base.Dispose(disposing); }
    }
  }
}
