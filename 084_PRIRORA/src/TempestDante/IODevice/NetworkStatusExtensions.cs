/*
 * Converts between the Dante browsing node status and the device network status, in both
 * directions. The mapping pairs Unknown, Offline and Online name for name. Any other value trips
 * an assertion and falls back to Unknown.
 */
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;

namespace TempestDante.IODevice
{
    internal static class NodeNetworkStatusExtensions
    {
        public static NetworkStatus ToNetworkStatus(this NodeNetworkStatus nodeNetworkStatus)
        {
            switch (nodeNetworkStatus)
            {
                case NodeNetworkStatus.Unknown:
                    return NetworkStatus.Unknown;
                case NodeNetworkStatus.Offline:
                    return NetworkStatus.Offline;

                case NodeNetworkStatus.Online:
                    return NetworkStatus.Online;
                // Catches values outside the three named members, such as an out-of-range integer
                // cast to the enum.
                default:
                    PriroraAssert.Fail("Unhandled NodeNetworkStatus value.");
                    // Reached if the assertion does not stop execution, giving Unknown as the
                    // neutral result.
                    return NetworkStatus.Unknown;
            }
        }
    }

    internal static class NetworkStatusExtensions
    {
        public static NodeNetworkStatus ToNodeNetworkStatus(this NetworkStatus networkStatus)
        {
            switch (networkStatus)
            {
                case NetworkStatus.Unknown:
                    return NodeNetworkStatus.Unknown;
                case NetworkStatus.Offline:
                    return NodeNetworkStatus.Offline;
                case NetworkStatus.Online:
                    return NodeNetworkStatus.Online;

                default:
                    // Same fallback as the reverse mapping: assert, then Unknown.
                    PriroraAssert.Fail("Unhandled NetworkStatus value.");
                    return NodeNetworkStatus.Unknown;
            }
        }
    }
}
