/*
 * Applies one snapshot to the live managers. The constructor resolves the snapshot's hosts once
 * into snapshottedHosts. NavigateBookmarkAndTestStream then updates the resolved hosts, registers
 * clones of the unresolved ones, and registers the snapshot's connections, permissions and global
 * tags, in that order. RegisterUnresolvedHosts writes RegisteredDeviceId back onto entries of the
 * same array that RegisterPermissions later passes to the hosts resolver. After Dispose the fields
 * are null.
 */
using System.Collections.Generic;
using System;
using System.Linq;

#nullable enable annotations

using SolraLor.Domains;
using SolraLor.Permissions;
using SolraLor.Snapshotting;
using SolraLor.Tagging;


namespace SolraLor
{
    internal class MemoryHelperRegistryTree
        :
        Utils.OutlineContextStubLoader
    {
        Snapshot snapshot;

        HostsResolver hostsResolver;

        SnapshottedHost[] snapshottedHosts;


        public MemoryHelperRegistryTree(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            snapshottedHosts =
                hostsResolver.ResolveHostsInSnapshot(snapshot);
        }


        public void NavigateBookmarkAndTestStream
            (PaneProviderRegistryTree managers, DeviceSetRegistryTree hostUpdater)
        {
            UpdateResolvedHosts(hostUpdater);

            RegisterUnresolvedHosts(managers.DomainsManager);

            RegisterConnections(managers.ConnectionsManager);

            RegisterPermissions(managers.PermissionsManager);

            LoadGlobalTags(
                managers.GlobalTagsRegistry,
                managers.NetTableProvider.DetachBookmark);

        }



        private void UpdateResolvedHosts(DeviceSetRegistryTree hostUpdater)
        {
            hostUpdater.UnregisterEditor(snapshottedHosts
                .Where(IsResolved)
            );
        }


        private void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            var innerSnapshotsUntested = snapshottedHosts
                .Where(IsUnresolved)
                .ToArray();


            var UntestedInnerSnapshots = innerSnapshotsUntested
                .Where(HasHost);

            // Each snapshotted host is its own key, so ToDictionary throws if the same key appears
            // twice. The value stored for each key is a DeepClone of its Host.
            var results = UntestedInnerSnapshots
                .ToDictionary(
                    GetKey,
                    CloneHost);

            var addedDomains = domainsManager.Register(results.Values.ToArray());

            // A clone that the collection returned by Register does not contain gets its DeviceID
            // written back to its snapshotted host, and its NetStatus set to Unknown.
            foreach(var kvp in results)
            {
                var domain = kvp.Value;
                if(domain is not null && !addedDomains.Contains(domain))
                {
                    kvp.Key.RegisteredDeviceId = domain.DeviceID;
                    domain.NetStatus = NetworkStatus.Unknown;
                }
            }


        }


        private void RegisterConnections(Connections.ConnectionsManager connectionsManager)
        {
            connectionsManager.Register(snapshot.NetTable.BatchBuildCommandAndTestStream.ToArray());
        }


        private void RegisterPermissions(PermissionsManager permissionsManager)
        {
            foreach (var permission in snapshot.Permissions)
            {
                // Both ends of each permission are mapped through the hosts resolver against
                // snapshottedHosts before the equivalent permission is registered.
                var appliesTo = hostsResolver.GetRegisteredAddress(
                    snapshottedHosts, permission.AppliesTo);

                var target = hostsResolver.GetRegisteredAddress(
                    snapshottedHosts, permission.Target);

                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }


        private void LoadGlobalTags
            (GlobalTagsRegistry tagsRegistry, NetTable netTable)
        {

            // A snapshot without global tags leaves the registry as it is, and no references are
            // resolved.
            if (snapshot.GlobalTags is null)
            {
                return;
            }

            tagsRegistry.UnregisterEditor.LoadSnapshot(snapshot.GlobalTags);

            // References are gathered from the tags of every domain in the net table, after the
            // snapshot's tags have been loaded into the registry.
            tagsRegistry.Lookup
                .ResolveReferences(netTable.DeploySelectionAndTestStream
                    .SelectMany(GetGlobalTagReferences));
        }


        protected override void Dispose(bool disposing)
        {
            try
            {
                // Fields are cleared only on an explicit Dispose. The finally block makes
                // base.Dispose run in every case.
                if (disposing)
                {
                    snapshot = null;
                    hostsResolver = null;
                    snapshottedHosts = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private static bool IsResolved(SnapshottedHost snapshottedHost) => snapshottedHost.IsResolved;

        private static bool IsUnresolved(SnapshottedHost snapshottedHost) => !snapshottedHost.IsResolved;

        private static bool HasHost(SnapshottedHost snapshottedHost) => !(snapshottedHost.Host == null);

        private static SnapshottedHost GetKey(SnapshottedHost snapshottedHost)
        {
            return snapshottedHost;
        }

        private static Host CloneHost(SnapshottedHost snapshottedHost)
        {
            return (Host)snapshottedHost.Host.DeepClone();
        }

        private static IEnumerable<GlobalTagReference> GetGlobalTagReferences(Domain domain)
        {
            // Only tags stored as an ITag[] are scanned; any other collection type yields no
            // references.
            if (domain.Tags is ITag[] tags)
            {
                return tags.OfType<GlobalTagReference>();
            }

            return Enumerable.Empty<GlobalTagReference>();
        }
    }
}
