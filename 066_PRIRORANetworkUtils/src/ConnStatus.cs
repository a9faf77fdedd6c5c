/*
 * Names the network connection status values 0 to 12 from the WMI page linked on the enum.
 */
namespace PRIRORA.NetworkUtils
{
    /// <summary> <see href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa394964(v=vs.85).aspx" /> </summary>
    public enum ConnStatus
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        HardwareNotPresent = 4,
        HardwareDisabled = 5,
        HardwareMalfunction = 6,
        MediaDisconnected = 7,
        Authenticating = 8,
        AuthenticationSucceeded = 9,
        AuthenticationFailed = 10,
        InvalidAddress = 11,
        CredentialsRequired = 12,
        /// <summary>
        /// 0xffff is 65535, kept well apart from the consecutive values 0 to 12.
        /// </summary>
        OtherUnknown = 0xffff,
    }
}
