/*
 * Helpers that turn snapshotted hosts into clones, or into a registerer keyed by host ID.
 */
namespace SolraLor {
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    internal static class SnapshottedHostExtensions {
        public static Dictionary<SnapshottedHost, Host> CloneHosts(this IEnumerable<SnapshottedHost> snapshottedHosts) {
            // Entries with a null Host are skipped. ToDictionary throws if the same snapshotted
            // host instance appears twice.
            return snapshottedHosts.Where(snapshottedHost => snapshottedHost.Host != null).ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
        }
        public static ComponentResolverConditionSet CreateResolvedHostsRegisterer(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager) {
            // Only resolved hosts are used, and their Host is taken as non-null. Two resolved
            // hosts with the same HostID make ToDictionary throw.
            return new ComponentResolverConditionSet(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved).ToDictionary(snapshottedHost => snapshottedHost.Host!.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
        }
    }
}
