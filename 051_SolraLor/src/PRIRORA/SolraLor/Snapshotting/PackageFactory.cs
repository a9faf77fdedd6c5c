/*
 * Extension methods over snapshotted hosts. CloneHosts maps each snapshotted host that has a Host
 * to the clone built from it, and CreateHostIdMapping builds a remapping lookup from each resolved
 * host's snapshotted HostID to its registered host id.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;


namespace PRIRORA.SolraLor.Snapshotting
{
    internal static class PackageFactory
    {
        /// <returns>snapshotted host -> host</returns>
        public static Dictionary<SnapshottedHost, Host> CloneHosts(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            // Hosts with a null Host are skipped. The snapshotted host objects themselves are the
            // keys, so the same instance appearing twice makes ToDictionary throw.
            return (
                from snapshottedHost in snapshottedHosts
                where snapshottedHost.Host != null
                select snapshottedHost
                ).ToDictionary(
                    snapshottedHost => snapshottedHost,
                    snapshottedHost => snapshottedHost.BuildCloneOfHost()
            );
        }


        /// <returns>a host id -> registered host id table</returns>
        public static Logicals.HostIdRemappingLookup CreateHostIdMapping(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // Only resolved hosts take part. Two resolved hosts whose snapshotted HostID is the
            // same make ToDictionary throw ArgumentException.
            return new Logicals.HostIdRemappingLookup(
                (
                    from registeredHostablle in snapshottedHosts
                    where registeredHostablle.IsResolved
                    select registeredHostablle
                ).ToDictionary(
                    registeredHostablle => registeredHostablle.Host.Address.HostID,
                    registeredHostablle => registeredHostablle.RegisteredHostId
                ),
                domainsManager
            );
        }
    }
}
