/*
 * Applies a Snapshot to the running managers in two stages. The constructor resolves the
 * snapshot's hosts and builds a PackageTableActivityService over them. IncreaseAction then
 * registers domains, connections, permissions and global tags, and CloseStub runs the domains
 * updater's two follow-up steps. Both stages share one resolved host array, so permission
 * addresses and domain updates refer to the same registered hosts.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class SolutionTypeActivityService
    {
        private readonly Snapshot snapshot;
        private readonly HostsResolver hostsResolver;
        private readonly SnapshottedHost[] snapshottedHosts;
        private readonly PackageTableActivityService domainsUpdater;

        public SolutionTypeActivityService(Snapshot snapshot, HostsResolver hostsResolver)
        {
            // NB: This will resolve all host IDs in the customised snapshot
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            // Resolution happens only here, and every later call reuses the same array.
            this.snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);

            domainsUpdater = new PackageTableActivityService(snapshottedHosts);
        }

        public void IncreaseAction(DomainResolverActivityService services, TemplateLoaderActivityService registeredHostsUpdater)
        {
            // Runs domains, connections, permissions, then global tags, with the net table fetched
            // from the provider at the moment of the call.
            this.domainsUpdater.IncreaseAction(services.DomainsManager, services.NetTableProvider.LoadActivity);
            this.RegisterConnections(services.ConnectionsManager);
            this.RegisterPermissions(services.PermissionsManager);
            this.RegisterGlobalTags(services.GlobalTagsRegistry, services.NetTableProvider.LoadActivity);
        }

        public void CloseStub(DomainResolverActivityService services, TemplateLoaderActivityService registeredHostsUpdater)
        {
            // ClonePane receives the registered-hosts updater and runs before LoadActivity is
            // applied to the domains manager.
            this.domainsUpdater.ClonePane(registeredHostsUpdater, services.DomainsManager, services.NetTableProvider.LoadActivity);
            this.domainsUpdater.LoadActivity(services.DomainsManager);
        }

        private void RegisterConnections(ConnectionsManager connectionsManager)
        {
            // All entries of the snapshot's collection are registered together in one call as an
            // array.
            connectionsManager.Register(this.snapshot.NetTable.UnregisterTextFileAndClonePane.ToArray());
        }

        private void RegisterPermissions(PermissionsManager permissionsManager)
        {
            // Each permission's AppliesTo and Target are mapped to registered addresses through
            // the resolved hosts before the equivalent permission is registered.
            foreach (Permission permission in this.snapshot.Permissions)
            {
                var appliesTo = hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.AppliesTo);
                var target = hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.Target);
                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }

        /// <summary>
        /// Registers the snapshot's tags before resolving references, so each GlobalTagReference
        /// among the net table entries' tags can find a registered tag; entries whose Tags is null
        /// count as having none, and a snapshot with null GlobalTags skips both steps.
        /// </summary>
        private void RegisterGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            if (this.snapshot.GlobalTags == null)
            {
                return;
            }

            globalTagsRegistry.DeployDockingPane(this.snapshot.GlobalTags);

            var l = netTable.DetachProjectAndClonePane
                                        .SelectMany(
                                            d => d.Tags ?? Enumerable.Empty<ITag>())
                                        .OfType<GlobalTagReference>();
            globalTagsRegistry.Lookup.ResolveReferences(l);
        }
    }
}
