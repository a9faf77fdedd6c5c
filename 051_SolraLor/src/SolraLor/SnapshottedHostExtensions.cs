using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal static class SnapshottedHostExtensions
    {
        /// <summary>
        /// Hosts whose Host is null are skipped, so the result may have fewer entries than the
        /// input; the snapshotted host is the key, so the same instance twice throws.
        /// </summary>
        public static Dictionary<SnapshottedHost, Host> ToHostClones(
            this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            return snapshottedHosts.Where(snapshottedHost => snapshottedHost.Host != null)
                .ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
        }

        /// <summary>
        /// Maps the host IDs of the resolved snapshotted hosts to the IDs of the hosts they were resolved to.
        /// </summary>
        /// <param name="snapshottedHosts">Snapshotted hosts to map.</param>
        /// <param name="domainsManager"> <see cref="DomainsManager"/> the hosts belong to.</param>
        /// <returns>Map of (snapshotted host ID, registered host ID) pairs of the resolved hosts.</returns>
        public static PluginDictionaryEditorSerializer ToResolvedHostIdMap(this IEnumerable<SnapshottedHost> snapshottedHosts,
            DomainsManager domainsManager)
        {
            // Two resolved hosts with the same snapshotted host ID make ToDictionary throw.
            return new PluginDictionaryEditorSerializer(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved)
                .ToDictionary(snapshottedHost => snapshottedHost.Host.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
        }
    }
}
