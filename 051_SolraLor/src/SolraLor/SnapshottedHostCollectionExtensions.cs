/*
 * Builds lookup structures over snapshotted hosts.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor {
    internal static class SnapshottedHostCollectionExtensions {
        public static Dictionary<SnapshottedHost, Host> ToClonedHostsMap(
            this IEnumerable<SnapshottedHost> hosts) {
            // Hosts whose original Host is null are skipped. Keys are the SnapshottedHost objects
            // themselves, so the same instance listed twice makes ToDictionary throw.
            return hosts.Where(host => host.Host != null)
                            .ToDictionary(
                                          host => host,
                                          host => host.BuildCloneOfHost());
        }

        public static TreeNodeFactoryDriveConverter CreateHostIdMapper(
            this IEnumerable<SnapshottedHost> hosts,
            DomainsManager domainsManager) {
            // Only resolved hosts are mapped, from original HostID to registered HostID; for
            // example, original 7 resolved to 12 gives 7→12. Two resolved hosts sharing an
            // original HostID make ToDictionary throw.
            Dictionary<HostID, HostID> dictionary = hosts.Where(host => host.IsResolved).ToDictionary(
                                                                                                    host =>
                                                                                                        host.Host.Address
                                                                                                            .HostID,
                                                                                                    host => host.RegisteredHostId);
            return new TreeNodeFactoryDriveConverter(dictionary, domainsManager);
        }
    }
}
