/*
 * Restores the local address book and related registries from a snapshot. The constructor resolves
 * the snapshot's host IDs against the local address book once and gives the resulting snapshotted
 * hosts to a domains loader. LoadMenu then registers domains, connections, permissions, global
 * tags and labelling systems, in that order. GenerateAssembly is called afterwards and works on
 * the same loader and domains manager. The resolved snapshottedHosts array is shared state: the
 * domains loader and the permission address mapping both read it, so both map a snapshot host to
 * the same registered address.
 */
using System.Linq;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
namespace SolraLor
{
    /// <summary>
    /// Loads the local address-book and its domain collections with version information as recorded by a snapshot.
    /// </summary>
    internal class FileManagerEditorSerializer
    {
        #region Constructor

        private readonly PRIRORA.SolraLor.Snapshot snapshot;

        private readonly PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver;

        /// <summary>
        /// Filled once in the constructor and never replaced, so every later step works from the
        /// same resolution result.
        /// </summary>
        private readonly PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] snapshottedHosts;

        private readonly ReferenceAttributeEditorSerializer domainsLoader;

        /// <summary>
        /// Loads the local address-book and its domain collections with version information as recorded by a snapshot.
        /// </summary>
        /// <param name="hostsResolver">SolraLor.Snapshotting.HostsResolver used to resolve host IDs in the snapshot to hosts in the
        /// local address book.</param>
        public FileManagerEditorSerializer(PRIRORA.SolraLor.Snapshot snapshot, PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;

            // Resolution happens at construction, so it reflects the address book at that moment
            // rather than at the time LoadMenu runs.
            snapshottedHosts                 = hostsResolver.ResolveHostsInSnapshot(snapshot);
            domainsLoader      = new ReferenceAttributeEditorSerializer(snapshottedHosts);
        }

        #endregion


        #region Methods

        public void LoadMenu()
        {
            // Domains are loaded before the other registries, and LoadGlobalTags later reads
            // netTable.AllDomains to collect tag references, so this step must stay ahead of it.
            domainsLoader.UncheckStream(PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager, PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable);
            LoadConnections(PRIRORA.SolraLor.CoreComponentsImporter.ConnectionsManager);
            LoadPermissions(PRIRORA.SolraLor.CoreComponentsImporter.PermissionsManager);
            LoadGlobalTags(PRIRORA.SolraLor.CoreComponentsImporter.GlobalTagsRegistry, PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable);
            LoadLabellingSystems(PRIRORA.SolraLor.Labelling.LabellingManager.Instance, PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable);
        }

        /// <summary>
        /// Resolve referenced domains (if any) of all hosts loaded by earlier call to <see cref="LoadMenu()"/> to
        /// references of the domains they refer to.
        /// </summary>
        public void GenerateAssembly()
        {
            // Called after LoadMenu, using the same loader and therefore the same resolved hosts;
            // PublishSelection then runs with only the domains manager.
            domainsLoader.ReplaceBuilder(PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager, PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable);
            domainsLoader.PublishSelection(PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager);
        }

        private void LoadConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
        {
            // ToArray copies the snapshot's connections so that Register receives the whole set in
            // a single call.
            connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
        }

        private void LoadPermissions(PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
        {
            // Each permission names two hosts by snapshot identity; both are translated to
            // registered addresses before an equivalent permission is registered.
            foreach (var permission in snapshot.Permissions)
            {
                var appliesFromAddress
                    = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.AppliesTo);
                var appliesToAddress
                    = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.Target);

                // GetEquivalent builds the permission to register from the translated addresses;
                // the snapshot's permission object is not registered itself.
                permissionsManager.Register(permission.GetEquivalent(appliesFromAddress, appliesToAddress));
            }
        }

        private void LoadGlobalTags(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry globalTagsRegistry, PRIRORA.SolraLor.NetTable netTable)
        {
            var registry = snapshot.GlobalTags;
            // A snapshot without global tags leaves the registry untouched and skips reference
            // resolution entirely.
            if (registry == null) return;

            globalTagsRegistry.ConnectDatabase(registry);
            // Gathers the GlobalTagReference items from every domain's tags; a domain whose Tags
            // is null yields an empty sequence through ?? instead of throwing. For example,
            // domains with tags null, [ref A] and [plain tag, ref B] yield A then B.
            globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(x => x.Tags?.OfType<PRIRORA.SolraLor.Tagging.GlobalTagReference>() ??
                                                                 Enumerable.Empty<PRIRORA.SolraLor.Tagging.GlobalTagReference>()));
        }

        private void LoadLabellingSystems(PRIRORA.SolraLor.Labelling.LabellingManager labellingManager, PRIRORA.SolraLor.NetTable netTable)
        {
            var systems = snapshot.LabellingSystems;

            // As with global tags, a missing labelling-systems section means nothing is loaded and
            // the manager is not called.
            if (systems == null) return;

            labellingManager.LoadSnapshot(systems, netTable);
        }

        #endregion
    }
}
