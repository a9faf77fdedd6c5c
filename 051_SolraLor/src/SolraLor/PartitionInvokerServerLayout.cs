/*
 * Loads one snapshot into the live managers. The constructor resolves the snapshot's hosts once
 * and caches the array, which every later step reads. UnregisterEmulator then runs a fixed order:
 * it updates resolved hosts, registers unresolved hosts, then registers connections and
 * permissions, and finally loads global tags. Unresolved hosts get RegisterUnresolvedHosts writing
 * RegisteredDeviceId back onto their entries before permissions are mapped through
 * hostsResolver.GetRegisteredAddress with that same array. Global tag references are resolved
 * last, across the domains in the live net table. Disposing drops the references held on the
 * snapshot, the resolver and the host array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.SolraLor.NetworkInterfaces;
using Utils;

namespace SolraLor
{
    class PartitionInvokerServerLayout : StubInfoServerLayout
    {
        /// <summary>
        /// Clears the fields only on an explicit dispose; the finally block makes sure the base
        /// class is disposed in either case.
        /// </summary>
        protected override void ConnectProject(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    snapshot = null;
                    hostsResolver = null;
                    snapshottedHosts = null;
                }
            }
            finally
            {
                base.ConnectProject(disposing);
            }
        }

        private Snapshot snapshot;
        private PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver;
        private PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] snapshottedHosts;

        public PartitionInvokerServerLayout( PRIRORA.SolraLor.Snapshot snapshot
                                 , PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver
                                 )
        {
            this.snapshot         = snapshot;
            this.hostsResolver    = hostsResolver;
            // Resolution is done once here, so every step in UnregisterEmulator sees the same
            // array and any changes made to its entries.
            snapshottedHosts      = hostsResolver.ResolveHostsInSnapshot(snapshot);
        }

        public void UnregisterEmulator( OutlineServiceServerLayout services
                                   , DomainProviderServerLayout domainProvider
                                   )
        {
            UpdateResolvedHosts(domainProvider);
            RegisterUnresolvedHosts(services.DomainsManager);
            RegisterConnections(services.ConnectionsManager);
            RegisterPermissions(services.PermissionsManager);
            LoadGlobalTags(services.GlobalTagsRegistry, services.NetTableProvider.SearchPartition);
        }

        private void UpdateResolvedHosts(DomainProviderServerLayout domainProvider)
        {
            DomainProviderServerLayout activeHosts = domainProvider;
            PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] domains = snapshottedHosts;
            // Only resolved hosts are passed on; the domain provider still skips any it cannot
            // find or whose classification differs.
            activeHosts.PrintStub(domains.Where( domain => domain.IsResolved)
                            );

        }

        private void RegisterUnresolvedHosts(PRIRORA.SolraLor.Domains.DomainsManager domainsManager)
        {
            PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] domains = snapshottedHosts;

            PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] unresolvedHosts = domains.Where( domain => !domain.IsResolved)
                                                .ToArray();

           // Entries with a null Host are dropped, so they are never registered and their
           // RegisteredDeviceId is left unchanged.
           PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] unresolvedHostsWithHosts = unresolvedHosts.Where( host => host.Host != null)
                                                                    .ToArray();

           // Each snapshotted host is paired with a DeepClone of its Host, so the registered
           // object can be traced back to the entry it came from.
           Dictionary<PRIRORA.SolraLor.Snapshotting.SnapshottedHost, PRIRORA.SolraLor.Domains.Host> unresolvedHostsToHosts = 
                        unresolvedHostsWithHosts.ToDictionary( snapshottedHost => snapshottedHost,
                                                 snapshottedHost => (PRIRORA.SolraLor.Domains.Host)snapshottedHost.Host.DeepClone()
                                               );
            // Hosts that appear in the returned list are skipped by the loop below.
            List<PRIRORA.SolraLor.Domains.Domain> resolvedHosts =  domainsManager.Register( unresolvedHostsToHosts.Values.ToArray<PRIRORA.SolraLor.Domains.Domain>());

            foreach( KeyValuePair<PRIRORA.SolraLor.Snapshotting.SnapshottedHost, PRIRORA.SolraLor.Domains.Host> pair in unresolvedHostsToHosts)
            {
                PRIRORA.SolraLor.Domains.Host host = pair.Value;
                // For each clone not in that list, the clone's DeviceID is copied back to its
                // snapshotted host, and the clone's NetStatus is set to Unknown.
                if((host != null) && !resolvedHosts.Contains( host))
                {
                    pair.Key.RegisteredDeviceId = host.DeviceID;
                    host.NetStatus = NetworkStatus.Unknown;
                }
            }

        }

        private void RegisterConnections( PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
        {
            // All PublishOptions of the snapshot's net table are registered in one call.
            connectionsManager.Register( snapshot.NetTable.PublishOptions
                               .ToArray());
        }

        private void RegisterPermissions( PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
        {
            // Both addresses of each permission are mapped to registered addresses through the
            // resolver, and an equivalent permission is registered in place of the original.
            foreach (PRIRORA.SolraLor.Permissions.Permission permission in snapshot.Permissions) {
                Address appliesTo = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.AppliesTo);
                Address target = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.Target);
                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }

        private void LoadGlobalTags(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry registry, PRIRORA.SolraLor.NetTable netTable)
        {
            GlobalTag[] globalTags = snapshot.GlobalTags;
            // A snapshot without global tags leaves the registry untouched and resolves no
            // references.
            if (globalTags == null)
            {
                return;
            }

            // The tags are loaded before any references are resolved.
            registry.PrintStub.LoadSnapshot(globalTags);


            // Collects the GlobalTagReference tags of every domain in the live net table and
            // resolves them in a single call.
            registry.Lookup.ResolveReferences( netTable.SearchSolution.SelectMany( GetGlobalTagReferences));
        }

        /// <summary>
        /// Yields only tags of type GlobalTagReference; a domain whose Tags is null contributes
        /// nothing.
        /// </summary>
        private static IEnumerable<GlobalTagReference> GetGlobalTagReferences( Domain domain)
        {
            ITag[] tags = domain.Tags;
            return ((tags == null) ? Enumerable.Empty<GlobalTagReference>()
                                : tags.OfType<GlobalTagReference>()
                   );
        }



    }
}
