using System;

namespace PRIRORA.NetworkUtils
{
    // Interface to abstract platform differences in accessing the main host LAN network interface.
    public interface IHostNetworkInfoProvider
    {
        /// <summary>
        /// Raised when the host's main LAN address changes.
        /// </summary>
        event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

        string IpAddress { get; }

        string MacAddress { get; }

        /// <summary>
        /// Subscribes the given handler and returns the current address.
        /// </summary>
        string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args);
    }
}
