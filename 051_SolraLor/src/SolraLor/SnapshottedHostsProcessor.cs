/*
 * Runs the snapshot host steps over one fixed array. Resolved hosts go to
 * PathResolverConditionSet.OpenIcon. Unresolved hosts are registered through
 * UnresolvedHostsRegisterer. The net table is applied through a registerer built from the resolved
 * hosts.
 */
namespace SolraLor {
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    internal sealed class SnapshottedHostsProcessor {
        private readonly SnapshottedHost[] snapshottedHosts;
        public SnapshottedHostsProcessor(SnapshottedHost[] snapshottedHosts) {
            this.snapshottedHosts = snapshottedHosts;
        }
        public void ProcessResolvedHosts(DomainsManager domainsManager, NetTable netTable) {
            PathResolverConditionSet.OpenIcon(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }
        public void RegisterUnresolvedHosts(DomainsManager domainsManager) {
            // The registerer is disposed even if registration throws, which clears its reference
            // to the host list.
            using (var registerer = new UnresolvedHostsRegisterer(snapshottedHosts)) {
                registerer.RegisterUnresolvedHosts(domainsManager);
            }
        }
        public void ApplyNetTable(DomainsManager domainsManager, NetTable netTable) {
            // The nested using blocks dispose netTableContext first and the registerer it depends
            // on second.
            using (var resolvedHostsRegisterer = SnapshottedHostExtensions.CreateResolvedHostsRegisterer(snapshottedHosts, domainsManager)) {
                using (var netTableContext = new TextFileContextConditionSet(netTable, resolvedHostsRegisterer)) {
                    netTableContext.ExtractFileAndPublishAssistant();
                }
            }
        }
    }
}
