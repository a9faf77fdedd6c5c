/*
 * Maps a snapshotted HostID to the DeviceID of the host it resolved to. An unresolved match gives
 * DeviceID.Default, and no match gives default(DeviceID).
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor.Snapshotting {
    public static class SnapshottedHostExtensions {
        public static DeviceID FindDeviceId(
            this IEnumerable<SnapshottedHost> loadedHosts,
            HostID hostId) {
            var host = loadedHosts.FirstOrDefault(loadedHost => loadedHost.Host.Address.HostID.Equals(hostId));
            return host?.RegisteredDeviceId ?? default(DeviceID);
        }
    }
}
