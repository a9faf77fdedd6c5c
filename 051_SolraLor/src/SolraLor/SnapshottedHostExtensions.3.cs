/*
 * Extension helpers over snapshotted hosts. CloneHosts clones each host into a dictionary keyed by
 * its snapshotted host. CreateHostIdMapping maps the snapshot host id of each resolved host to its
 * registered host id.
 */
namespace SolraLor
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;

    using Host = PRIRORA.SolraLor.Domains.Host;

    internal static class SnapshottedHostExtensions
    {
        public static Dictionary<SnapshottedHost, Host> CloneHosts(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Entries whose Host is null are left out, and ToDictionary throws if the same
            // SnapshottedHost appears twice.
            return snapshottedHosts.Where(v => v.Host != null).ToDictionary(v => v, v => v.BuildCloneOfHost());
        }

        public static AssemblyManagerPluginEventArgs CreateHostIdMapping(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            return new AssemblyManagerPluginEventArgs(
                snapshottedHosts.Where(v => v.IsResolved).ToDictionary(v => v.Host.Address.HostID, v => v.RegisteredHostId), domainsManager);
        }
    }
}
