using System.Net;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Helpers for validating address strings typed for adapters.
    /// </summary>
    public static class IpAddressUtils
    {
        /// <summary>
        /// Is the specified address legal to be set as an adapter address?
        /// </summary>
        /// <param name="ipAddrStr">The address to be checked</param>
        /// <returns>result of check</returns>
        public static bool IsLegalAdapterIpv4Address(string ipAddrStr)
        {
            var parsed = IPAddress.TryParse(ipAddrStr, out IPAddress ipAddr);
            return parsed && !Equals(ipAddr, IPAddress.Any) && !Equals(ipAddr, IPAddress.None);
        }

        /// <summary>
        /// Utility function to determine whether a s tring is recognisable as an IPv4 address.
        /// </summary>
        /// <param name="ipAddrStr">The address to be tested</param>
        /// <returns> true if the string is an IP address</returns>
        public static bool ValidIpv4String(string ipAddrStr)
        {
            return IPAddress.TryParse(ipAddrStr, out IPAddress _);
        }

        public static string GetValidatedIpString(string ipAddrStr, out bool parseResult)
        {
            parseResult = IPAddress.TryParse(ipAddrStr, out IPAddress ipAddr);
            if (!parseResult)
            {
                return IPAddress.None.ToString();
            }

            return ipAddr.ToString();
        }
    }
}
