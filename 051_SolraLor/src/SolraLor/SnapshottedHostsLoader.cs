using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor {
    /// <summary>
    /// Class for loading snapshottable SolraLor library data.
    /// </summary>
    internal sealed class SnapshottedHostsLoader {
        private readonly SnapshottedHost[] hosts;

        /// <summary>
        /// Instantiates a hosts resolver.
        /// </summary>
        /// <param name="hosts">The hosts to resolve.</param>
        public SnapshottedHostsLoader(SnapshottedHost[] hosts) {
            this.hosts = hosts;
        }

        public void ApplyResolvedHosts(DomainsManager domainsManager, NetTable netTable) {
            // Only resolved hosts are passed on; the domainsManager and netTable arguments are not
            // used.
            PathHelperDriveConverter.SortVector(hosts.Where(host => host.IsResolved));
        }

        public void ResolveSubHosts(DomainsManager domainsManager) {
            // The converter is disposed once the sub-host command has run.
            using (var resolvedSubHostsDriveConverter = new OptionsSettingsDriveConverter(hosts)) {
                resolvedSubHostsDriveConverter.DeletePathAndAddCommand(domainsManager);
            }
        }

        /// <summary>
        /// Resolves the set of hosts with relation to proxy and its config.
        /// </summary>
        public void ResolveHosts(DomainsManager domainsManager, NetTable netTable) {
            // The HostID mapper must outlive the name resolver that uses it, hence the nested
            // using blocks.
            using (TreeNodeFactoryDriveConverter factoryDriveConverter = hosts.CreateHostIdMapper(domainsManager)) {
                using (var originalNameResolverDriveConverter = new StreamSettingsDriveConverter(netTable, factoryDriveConverter)) {
                    originalNameResolverDriveConverter.DeletePluginAndAddCommand();
                }
            }
        }
    }
}
