using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    using HostMap = Dictionary<SnapshottedHost, Host>;

    /// <summary>
    /// Extensions used to create SolraLor activity services from snapshotted hosts
    /// </summary>
    internal static class ActivityResolverActivityService
    {
        /// <summary>Builds a map from each snapshotted host to a clone of its host</summary>
        /// <param name="snapshottedHosts">The snapshotted hosts</param>
        /// <returns>Returns a map from the snapshotted hosts that have a host to cloned hosts</returns>
        public static HostMap BuildMemory(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Snapshotted hosts without a host are dropped; a snapshotted host seen twice makes
            // ToDictionary throw.
            return snapshottedHosts
                .Where(x => x.Host != null)
                .ToDictionary(x => x, x => x.BuildCloneOfHost());
        }

        /// <summary>Builds a host id map for the resolved snapshotted hosts</summary>
        /// <param name="snapshottedHosts">The snapshotted hosts to map</param>
        /// <param name="domainsManager">The domains manager holding the registered hosts</param>
        /// <returns>Returns a service mapping snapshotted host ids to registered host ids</returns>
        public static ControlSettingsActivityService ClonePane(this IEnumerable<SnapshottedHost> snapshottedHosts,
            DomainsManager domainsManager)
        {
            // Keyed by the snapshot's host id; two resolved hosts with the same id make
            // ToDictionary throw.
            return new ControlSettingsActivityService(snapshottedHosts.Where(x => x.IsResolved)
                .ToDictionary(x => x.Host.Address.HostID, x => x.RegisteredHostId), domainsManager);
        }
    }
}
