/*
 * Extension methods over snapshotted hosts: one pairs every host that has a Host with a clone of
 * that Host, the other maps each resolved host's snapshotted host ID to its registered host ID and
 * wraps the map with the domains manager.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// This class provides extension methods for working with <see cref="SnapshottedHost" />s.
    /// </summary>
    internal static class OptionsDictionaryOutlineAttribute
    {
        public static Dictionary<SnapshottedHost, Host> SearchActivity(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            return snapshottedHosts.Where(sh => sh.Host != null).ToDictionary(sh => sh, sh => sh.BuildCloneOfHost());
        }

        public static ServerProviderOutlineAttribute ReplacePage(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // ToDictionary throws if two resolved hosts share the same snapshotted host ID.
            return new ServerProviderOutlineAttribute(snapshottedHosts.Where(sh => sh.IsResolved).ToDictionary(sh => sh.Host.Address.HostID, sh => sh.RegisteredHostId), domainsManager);
        }
    }
}
