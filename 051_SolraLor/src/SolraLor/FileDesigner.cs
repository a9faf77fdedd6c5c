/*
 * Restores the cross-host parts of a snapshot once its hosts have been matched to registered ones.
 * The constructor resolves the snapshot's hosts a single time and hands that array to a
 * StoreDesigner, so later steps share one host mapping. SearchResource loads aliases, connections,
 * permissions, global tags and labelling systems, in that order, into managers fetched from
 * CoreComponentsImporter at call time. ClearServer goes back through the same StoreDesigner to
 * remove aliases that match the hosts' device IDs and then calls UncheckGroup on the domains
 * manager.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Loads host references referred-to in a given snapshot, and then uses
    /// those references to resolve the hosts in the snapshot.
    /// </summary>
    internal class FileDesigner
    {
        #region Instance Fields

        private readonly Snapshot snapshot;
        private readonly HostsResolver hostsResolver;
        private readonly SnapshottedHost[] snapshottedHosts;

        private readonly StoreDesigner hostReferences;


        #endregion

        #region Constructors

        public FileDesigner(Snapshot snapshot, HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;

            // Resolution happens here, once. Both the StoreDesigner and LoadPermissions use this
            // array, so permissions are remapped with the same host mapping that is used for
            // aliases.
            snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            hostReferences = new StoreDesigner(snapshottedHosts);
        }

        #endregion

        #region Methods

        public void SearchResource()
        {
            // Load aliases
            hostReferences.PrintEditor(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);

            // Load connections
            LoadConnections(CoreComponentsImporter.ConnectionsManager);

            // Load permissions
            LoadPermissions(CoreComponentsImporter.PermissionsManager);

            // Load tags
            LoadTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);

            // Load labelling system info
            LoadLabellingSystems(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        public void ClearServer()
        {
            // Remove any aliases matching the device IDs of the hosts
            hostReferences.SplitClient(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);

            hostReferences.UncheckGroup(CoreComponentsImporter.DomainsManager);
        }

        private void LoadConnections(ConnectionsManager connectionsManager)
        {
            // Every connection in the snapshot's net table is copied into one array and registered
            // in a single call.
            connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
        }

        private void LoadPermissions(PermissionsManager permissionsManager)
        {
            // For each permission, AppliesTo and Target are turned into the addresses of the
            // registered hosts they resolved to. The equivalent permission built from those two
            // addresses is then registered. A snapshot with no permissions registers nothing.
            foreach (var i in snapshot.Permissions)
            {
                var a = hostsResolver.GetRegisteredAddress(snapshottedHosts, i.AppliesTo);
                var b = hostsResolver.GetRegisteredAddress(snapshottedHosts, i.Target);
                permissionsManager.Register(i.GetEquivalent(a, b));
            }
        }

        private void LoadTags(GlobalTagsRegistry tagsRegistry, NetTable netTable) 
        {
            // A snapshot without global tags leaves the registry untouched. LoadLabellingSystems
            // follows the same null rule.
            if (snapshot.GlobalTags == null)
                return;
            
            tagsRegistry.ReplacePane(snapshot.GlobalTags);
            // After the pane is replaced, every GlobalTagReference held by any domain in the net
            // table is resolved against the registry's lookup. A domain whose Tags is null adds
            // nothing and does not throw.
            tagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(d => (d.Tags ?? Enumerable.Empty<ITag>()).OfType<GlobalTagReference>()));
        }

        private void LoadLabellingSystems(LabellingManager labellingManager, NetTable netTable)
        {
            if (snapshot.LabellingSystems == null)
                return;

            labellingManager.LoadSnapshot(snapshot.LabellingSystems, netTable);
        }

        #endregion
    }
}
