/*
 * Lists the outcomes of checking a device before a serial update: one success value, DeviceOk, and
 * ten error or unsupported states. Each member carries Description text for display.
 */
using System.ComponentModel;

namespace DanteSerialUpdate
{
    internal enum DeviceStatus
    {
        /// <summary>
        /// UnknownError is first, so it has the value zero and is what a default-initialised
        /// DeviceStatus holds.
        /// </summary>
        [Description("Error: Unknown Error")]
        UnknownError,

        [Description("Unsupported Device")]
        UnsupportedDevice,

        [Description("Error: Invalid Device Comms Contract")]
        InvalidDeviceCommsContract,

        [Description("Error: Invalid Device Component")]
        InvalidDeviceComponent,

        [Description("Error: Device Is Blacklisted")]
        DeviceIsBlacklisted,

        [Description("Error: No ConMon Client")]
        NoConMonClient,

        [Description("Error: No Device Comms Driver")]
        NoDeviceCommsDriver,

        [Description("Error: No Device Proxy")]
        NoDeviceProxy,
        
        [Description("Error: Device Proxy Failed To Connect")]
        DeviceProxyFailedToConnect,
        
        [Description("Error: Device Proxy Timed Out")]
        DeviceProxyTimedOut,

        [Description("Device Ok")]
        DeviceOk
    }
}
