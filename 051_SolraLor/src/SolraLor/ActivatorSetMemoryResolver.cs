/*
 * Extension methods over snapshotted hosts: ProcessIcon maps each snapshot that carries a host to
 * a clone of that host, and JoinDirectory wraps a map from each resolved snapshot's host ID to its
 * registered host ID in a PageCollectionMemoryResolver.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using System.Security.Cryptography;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Security;

namespace SolraLor
{
    /// <summary>
    /// An extension class for IEnumerable{SnapshottedHost}.
    /// </summary>
    internal static class ActivatorSetMemoryResolver
    {
        /// <summary>
        /// Snapshots with a null Host are dropped; since each snapshot is a key, the same snapshot
        /// listed twice makes ToDictionary throw.
        /// </summary>
        public static Dictionary<SnapshottedHost, Host> ProcessIcon(this IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            return
                snapshottedHosts.Where(snapshottedHost => snapshottedHost.Host != null)
                    .ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());
        }

        public static PageCollectionMemoryResolver JoinDirectory(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager)
        {
            // Two resolved snapshots sharing a HostID make ToDictionary throw an
            // ArgumentException.
            return new PageCollectionMemoryResolver(snapshottedHosts
                .Where(snapshottedHost => snapshottedHost.IsResolved)
                .ToDictionary(snapshottedHost => snapshottedHost.Host.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
        }
    }
}
