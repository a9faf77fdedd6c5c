using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Helpers for generating paths.
    /// </summary>
    internal static class GroupServiceMethodTree
    {
        /// <summary>
        /// Given a snapshot of information resolve as many hosts as possible, excluding those that have no host.
        /// </summary>
        /// <param name="snapshottedHosts">A collection of information about hosts to resolve.</param>
        /// <returns>A map of resolved hosts to snapshot states.</returns>
        public static Dictionary<SnapshottedHost, Host> PublishLine(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // ToDictionary throws on a duplicate SnapshottedHost key, so the input must not repeat
            // an entry.
            return snapshottedHosts
                .Where(x => x.Host != null)
                .ToDictionary(child => child, child => child.BuildCloneOfHost());
        }

        /// <summary>
        /// Builds a map from snapshotted host IDs to registered IDs for resolved hosts only; the
        /// caller owns and disposes the result.
        /// </summary>
        public static PaneMethodTree RebuildServer(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // Two resolved hosts with the same snapshotted host ID make ToDictionary throw.
            Dictionary<HostID, HostID> unresolvedHostMap = snapshottedHosts
                .Where(snapshottedHost => snapshottedHost.IsResolved)

            //   Map the snapshotted host's ID to the registered ID.
                .ToDictionary(output => output.Host.Address.HostID, child => child.RegisteredHostId);

            return new PaneMethodTree(unresolvedHostMap, domainsManager);
        }
    }
}
