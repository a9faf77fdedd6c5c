/*
 * Extension methods over snapshotted hosts: AttachComponent pairs each snapshotted host that
 * carries a Host with that host's clone, and ReplaceDomain maps the snapshot host ID of each
 * resolved host to its registered host ID, then hands that map with the domains manager to a
 * DeviceHelperDirectoryManager.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using System.Collections.Generic;
    using System.Linq;

    internal static class ControlFactoryDirectoryManager
    {
        public static Dictionary<SnapshottedHost, Host> AttachComponent(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            return snapshottedHosts.Where(host => host.Host != null).ToDictionary(host => host, host => host.BuildCloneOfHost());
        }

        public static DeviceHelperDirectoryManager ReplaceDomain(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // ToDictionary throws if two resolved hosts share a snapshot host ID.
            return new DeviceHelperDirectoryManager(snapshottedHosts.Where(host => host.IsResolved).ToDictionary(host => host.Host.Address.HostID, host => host.RegisteredHostId), domainsManager);
        }
    }
}
