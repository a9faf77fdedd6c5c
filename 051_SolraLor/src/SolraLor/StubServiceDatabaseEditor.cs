/*
 * Extension methods that build lookup tables from snapshotted hosts. RegisterTreeNode maps each
 * snapshotted host that has a Host to a clone of it. ExtractControl maps the snapshotted host id
 * of each resolved host to its registered id and wraps that map, with the domains manager, in a
 * ConditionDesignerDatabaseEditor.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal static class StubServiceDatabaseEditor
    {
        /// <summary>
        /// ToDictionary throws if the same snapshotted host appears twice.
        /// </summary>
        public static Dictionary<SnapshottedHost, Host> RegisterTreeNode(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            return snapshottedHosts.Where(hostSnapshot => hostSnapshot.Host != null) // Only include snapshotted Hosts, which are not reference stubs.
                .ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
        }

        /// <summary>
        /// Two resolved hosts with the same snapshotted HostID make ToDictionary throw.
        /// </summary>
        public static ConditionDesignerDatabaseEditor ExtractControl(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            return new ConditionDesignerDatabaseEditor(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved) // Only include snapshotted Hosts that have been resolved.
                .ToDictionary(snapshottedHost => snapshottedHost.Host.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
        }
    }
}
