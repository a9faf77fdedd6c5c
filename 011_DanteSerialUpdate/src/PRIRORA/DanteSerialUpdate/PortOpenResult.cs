// PortOpenResult as it stands in the bundle DanteSerialUpdate/Mapper.cs, which stays out of the build
// (renamed copies of this part's classes); DanteSerialDevicesManager reports these outcomes.
using System.ComponentModel;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// The Description attributes carry the user-facing text for each outcome. PortOpenedOk is the
    /// only success value.
    /// </summary>
    public enum PortOpenResult
    {
        /// <summary>Indicates an unknown error</summary>
        [Description("Error: Unknown Error")]
        Unknown,
        /// <summary>Indicates that a device configuration is not supported.</summary>
        [Description("Unsupported Device")]
        Unsupported,
        /// <summary>Indicates an invalid device commscontract</summary>
        [Description("Error: Invalid Device Comms Contract")]
        InvalidDeviceCommsContract,
        /// <summary>Indicates an invalid device component</summary>
        [Description("Error: Invalid Device Component")]
        InvalidDeviceComponent,
        /// <summary>Indicates that the device has previously been blacklisted</summary>
        [Description("Error: Device Is Blacklisted")]
        DeviceIsBlacklisted,
        /// <summary>Indicates that the ConMon client is not ready</summary>
        [Description("Error: No ConMon Client")]
        NoConMonClient,
        /// <summary>Indicates that no comms driver could be built for the device</summary>
        [Description("Error: No Device Comms Driver")]
        NoDeviceCommsDriver,
        /// <summary>Indicates that no device proxy could be built for the device</summary>
        [Description("Error: No Device Proxy")]
        NoDeviceProxy,
        [Description("Error: Device Proxy Failed To Connect")]
        ProxyFailedToConnect,
        [Description("Error: Device Proxy Timed Out")]
        ProxyTimedOut,
        /// <summary>Indicates success in serial port creation</summary>
        [Description("Device Ok")]
        PortOpenedOk
    }
}
