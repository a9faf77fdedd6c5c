/*
 * Converts the WMI connection-status number into ConnStatus, and turns a ConnStatus into display
 * text for users.
 */
using PRIRORA.NetworkUtils.Platform;
namespace PRIRORA.NetworkUtils
{
    public static class ConnStatusEx
    {
        /// <summary>
        /// WMI/NetworkAdapter class gives this as unsigned short.
        /// </summary>
        /// <param name="uint16StatusCode"></param>
        /// <returns></returns>
        public static ConnStatus GetConnStatus(this ushort uint16StatusCode)
        {
            // Any code at or below the numeric value of CredentialsRequired is cast straight to
            // ConnStatus without an IsDefined check. Larger codes become OtherUnknown.
            if (uint16StatusCode <= (byte)ConnStatus.CredentialsRequired)
            {
                return (ConnStatus)uint16StatusCode;
            }

            return ConnStatus.OtherUnknown;
        }

        public static string GetUserDescription(this ConnStatus status)
        {
            switch (status)
            {
                case ConnStatus.Disconnected: return "Disconnected";
                case ConnStatus.Connecting: return "Connecting";
                case ConnStatus.Connected: return "Connected";
                case ConnStatus.Disconnecting: return "Disconnecting";
                case ConnStatus.HardwareNotPresent: return "Hardware Not Present";
                case ConnStatus.HardwareDisabled: return "Hardware Disabled";
                case ConnStatus.HardwareMalfunction: return "Hardware Malfunction";
                case ConnStatus.MediaDisconnected: return "Media Disconnected";
                case ConnStatus.Authenticating: return "Authenticating";
                case ConnStatus.AuthenticationSucceeded: return "Authentication Succeeded";
                case ConnStatus.AuthenticationFailed: return "Authentication Failed";
                case ConnStatus.InvalidAddress: return "Invalid Address";
                case ConnStatus.CredentialsRequired: return "Credentials Required";
                // OtherUnknown shares the default branch, so any value without its own case,
                // including an undefined cast value, yields "Other or Unknown".
                case ConnStatus.OtherUnknown: 
                default: return "Other or Unknown";
            }
        }
    }
}
