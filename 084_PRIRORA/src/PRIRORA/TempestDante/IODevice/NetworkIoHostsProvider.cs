using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Provides all the network IO hosts from the root.
    /// </summary>
    public static class NetworkIoHostsProvider
    {
        /// <summary>
        /// This is the same group name the default provider assigns, so hosts appear here only
        /// under the default grouping.
        /// </summary>
        private static readonly string NetworkIoGroupName = DefaultDeviceGroupingIdsProvider.DefaultGroupingId.GroupName;

        /// <summary>
        /// All the network IO hosts from the root.
        /// </summary>
        public static IEnumerable<Host> NetworkIoHosts =>
            NetManager.Instance.Domains.AllGroups.TryGetValueOrDefault(NetworkIoGroupName, null)?
            .Select(x => x.Value)
            .OfType<Host>() ?? Enumerable.Empty<Host>();
    }
}
