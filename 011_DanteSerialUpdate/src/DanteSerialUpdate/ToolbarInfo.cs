/*
 * Outcomes of trying to open a serial port to a Dante device, each carrying a Description
 * attribute text; PcitureScope returns them from OpenPortToDevice and ReplaceGroup, and
 * DeviceReady is the only success value.
 */
namespace DanteSerialUpdate
{
  internal enum ToolbarInfo
  {
    /// <summary>
    /// As the first member, Unknown is the default value 0, so an unset value reads as an error; it
    /// is also the fallback for unmapped compatibility results.
    /// </summary>
    [System.ComponentModel.Description("Error: Unknown Error")                       ] Unknown,
    [System.ComponentModel.Description("Unsupported Device")                         ] UnsupportedSoftwareVersion,
    [System.ComponentModel.Description("Error: Invalid Device Comms Contract")       ] InvalidDeviceCommsContract,
    [System.ComponentModel.Description("Error: Invalid Device Component")            ] InvalidDeviceComponent,
    [System.ComponentModel.Description("Error: Device Is Blacklisted")               ] DeviceIsBlacklisted,
    [System.ComponentModel.Description("Error: No ConMon Client")                    ] NoConMonClient,
    [System.ComponentModel.Description("Error: No Device Comms Driver")              ] FailedToInitialiseCommsDriver,
    [System.ComponentModel.Description("Error: No Device Proxy")                     ] FailedToBuildProxy,
    [System.ComponentModel.Description("Error: Device Proxy Failed To Connect")      ] ProxyFailedToConnect,
    [System.ComponentModel.Description("Error: Device Proxy Timed Out")              ] ProxyTimedOut,
    /// <summary>
    /// The only value that NetworkDesigner pairs with a non-null port.
    /// </summary>
    [System.ComponentModel.Description("Device Ok")                                  ] DeviceReady
  }
}
