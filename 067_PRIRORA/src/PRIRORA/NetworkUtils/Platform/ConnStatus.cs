/*
 * Maps the raw 16-bit connection status of a network adapter onto ConnStatus names and turns those
 * names into readable text. Codes 0 through 12 keep their own value, and anything higher becomes
 * OtherUnknown.
 */
using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Non ORed values of NetConnectionStatus
    /// when querying Win32_NetworkAdapter
    /// </summary>
    public enum ConnStatus : ushort
    {
        Disconnected = 0,
        /// <summary>
        /// Members count on from 0 in order, so Disconnected through CredentialsRequired are 0 to
        /// 12, the same range GetConnStatus casts directly.
        /// </summary>
        Connecting,
        Connected,
        Disconnecting,
        HardwareNotPresent,
        HardwareDisabled,
        HardwareMalfunction,
        MediaDisconnected,
        Authenticating,
        AuthenticationSucceeded,
        AuthenticationFailed,
        InvalidAddress,
        CredentialsRequired,
        OtherUnknown = 13
    }

    public static class ConnStatusEx
    {
        public static ConnStatus GetConnStatus(this UInt16 uint16StatusCode)
        {
            // Example: 2 becomes Connected, while 13 and 20 both become OtherUnknown.
            if (uint16StatusCode <= 12)
            {
                return (ConnStatus)uint16StatusCode;
            }
            return ConnStatus.OtherUnknown;
        }

        public static string GetUserDescription(this ConnStatus status)
        {
            switch (status)
            {
                case ConnStatus.Disconnected:
                    return "Disconnected";
                case ConnStatus.Connecting:
                    return "Connecting";
                case ConnStatus.Connected:
                    return "Connected";
                case ConnStatus.Disconnecting:
                    return "Disconnecting";
                case ConnStatus.HardwareNotPresent:
                    return "Hardware Not Present";
                case ConnStatus.HardwareDisabled:
                    return "Hardware Disabled";
                case ConnStatus.HardwareMalfunction:
                    return "Hardware Malfunction";
                case ConnStatus.MediaDisconnected:
                    return "Media Disconnected";
                case ConnStatus.Authenticating:
                    return "Authenticating";
                case ConnStatus.AuthenticationSucceeded:
                    return "Authentication Succeeded";
                case ConnStatus.AuthenticationFailed:
                    return "Authentication Failed";
                case ConnStatus.InvalidAddress:
                    return "Invalid Address";
                case ConnStatus.CredentialsRequired:
                    return "Credentials Required";
                // Covers OtherUnknown and any value cast to ConnStatus that lies outside the named
                // members.
                default:
                    return "Other or Unknown";
            }
        }
    }
}
