/*
 * Helpers that turn snapshotted hosts into either fresh host clones or an ID map for resolved
 * hosts.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal static class LineCollection
    {
        public static Dictionary<SnapshottedHost, Host>
            ReplaceContext(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Hosts without a Host object are skipped; ToDictionary throws if the same snapshotted
            // host appears twice.
            return snapshottedHosts.Where(host => host.Host != null).ToDictionary(
                host => host,
                host => host.BuildCloneOfHost());
        }

        public static ActivitySet ProcessTextFile(
            this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // The key is the snapshot's host ID and the value the registered ID, so two resolved
            // hosts sharing a HostID make ToDictionary throw.
            return new ActivitySet(
                snapshottedHosts.Where(host => host.IsResolved)
                .ToDictionary(
                    host => host.Host.Address.HostID,
                    host => host.RegisteredHostId), domainsManager);
        }
    }
}
