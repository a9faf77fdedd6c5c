namespace SolraLor;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Contains various extension methods for SolraLor classes.
/// </summary>
internal static class DriveLayout
{
    /// <summary>
    /// Converts a collection of SnapshottedHosts to a dictionary of registered Hosts, keyed by their corresponding SnapshottedHosts.
    /// </summary>
    /// <param name="snapshottedHosts">Collection of SnapshottedHosts.</param>
    /// <returns>Dictionary of registered Hosts, keyed by their corresponding SnapshottedHosts.</returns>
    public static Dictionary<SnapshottedHost, Host> CloseToolbar(this IEnumerable<SnapshottedHost> snapshottedHosts) =>
        (from snapshottedHost in snapshottedHosts
         where snapshottedHost.Host != null
         select snapshottedHost).ToDictionary(
            snapshottedHost => snapshottedHost,
            snapshottedHost => snapshottedHost.BuildCloneOfHost());

    /// <summary>
    /// Maps the host IDs of resolved SnapshottedHosts to the IDs of their registered Hosts.
    /// </summary>
    /// <param name="snapshottedHosts">Collection of SnapshottedHosts.</param>
    /// <param name="domainsManager">DomainsManager from which to resolve Hosts.</param>
    /// <returns>PartitionStream holding the registered host IDs, keyed by the snapshotted host IDs.</returns>
    public static PartitionStream ProcessContext(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager) =>
        new((from snapshottedHost in snapshottedHosts
             where snapshottedHost.IsResolved
             select snapshottedHost).ToDictionary(
                snapshottedHost => snapshottedHost.Host.Address.HostID,
                snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
}
