/*
 * Event data for an IP address change, carrying the old and new address as strings.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    public class IpAddressChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Neither argument is checked, so either may be null or empty.
        /// </summary>
        public IpAddressChangeEventArgs(string oldIpAddress, string newIpAddress)
        {
            this.OldIpAddress = oldIpAddress;
            this.NewIpAddress = newIpAddress;
        }

        public string OldIpAddress
        {
            get; private set;
        }

        public string NewIpAddress
        {
            get; private set;
        }
    }
}
