using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// The network interfaces of this machine, as .NET reports them (no WMI).
    /// </summary>
    public static class LocalHost
    {
        /// <summary>
        /// Every interface except the loopback ones.
        /// </summary>
        public static IEnumerable<NetworkInterface> GetAllNonLoopbackInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        /// <summary>
        /// The MAC address (hex, no separators) of the first non-loopback interface that has one,
        /// or an empty string when there is none.
        /// </summary>
        public static string GetFirstHardwareMacAddress()
        {
            return GetAllNonLoopbackInterfaces()
                .Select(x => x.GetPhysicalAddress().ToString())
                .FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;
        }
    }
}
