/*
 * Extension methods that build lookups from snapshotted hosts: one pairs each host-bearing
 * snapshotted host with a clone of its host, the other maps the snapshot host ids of resolved
 * hosts to their registered ids, wrapped with the domains manager.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal static class SnapshottingUtils
    {
        public static Dictionary<SnapshottedHost, Host> ToHostClones(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Entries without a Host are skipped; a repeated snapshotted host makes ToDictionary
            // throw.
            return snapshottedHosts
                .Where(snapshottedHost => snapshottedHost.Host != null)
                .ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
        }

        public static PartitionInfoPaneEditor ToHostIdMapping(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // Two resolved hosts with the same snapshot HostID make ToDictionary throw an
            // ArgumentException.
            return new PartitionInfoPaneEditor(
                snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved).ToDictionary(snapshottedHost => snapshottedHost.Host.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId),
                domainsManager);
        }
    }
}
