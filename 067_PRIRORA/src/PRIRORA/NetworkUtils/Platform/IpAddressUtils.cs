using System.Net;

namespace PRIRORA.NetworkUtils.Platform
{
    public static class IpAddressUtils
    {
        /// <summary>
        /// Check whether the given string has four dot-separated parts and can be parsed as an IP address that is neither Any nor None.
        /// We explicitly check for V4 since we have only implemented support for V4 so far.
        /// Note that under this definition "foo" is not valid, and "256.1.1.1" is not valid.
        /// </summary>
        public static bool IsLegalAdapterIpv4Address(string ipAddrStr)
        {
            if (string.IsNullOrWhiteSpace(ipAddrStr))
                return false;
            // The four-part test rejects short forms that TryParse accepts, such as "127" or
            // "10.1".
            if (ipAddrStr.Split('.').Length != 4)
                return false;
            IPAddress parsedAddress;
            return IPAddress.TryParse(ipAddrStr, out parsedAddress)
                   && !(Equals(parsedAddress, IPAddress.Any) || Equals(parsedAddress, IPAddress.None));
        }
        /// <summary>
        /// Accepts any form TryParse accepts, IPv6 and short forms included, unlike
        /// IsLegalAdapterIpv4Address.
        /// </summary>
        public static bool ValidIpv4String(string ipAddrStr)
        {
            IPAddress parsedAddress;
            return IPAddress.TryParse(ipAddrStr, out parsedAddress);
        }

        /// <summary>
        /// If ipAddrStr can be parsed to an IP address, then return the string representation of that.
        /// Otherwise return the string representation of IPAddress.None.
        /// </summary>
        public static string GetValidatedIpString(string ipAddrStr, out bool parseResult)
        {
            IPAddress parsedAddress;
            parseResult = IPAddress.TryParse(ipAddrStr, out parsedAddress);
            return parseResult ? parsedAddress.ToString() : IPAddress.None.ToString();
        }
    }
}
