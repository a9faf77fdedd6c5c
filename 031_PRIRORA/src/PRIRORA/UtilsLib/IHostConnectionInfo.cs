/*
 * Declares queries about the host's network identity: its main IP address, with a change event,
 * its MAC addresses and its host name.
 */
using System;

namespace PRIRORA.UtilsLib
{
    public interface IHostConnectionInfo
    {
        event EventHandler MainIpAddressChange;

        string GetMainIpAddress();

        bool MacAddressIsLocal(string macAddress);

        void SetHostName();

        string GetMainMacAddress();

        string GetFallbackMacAddress();
    }
}
