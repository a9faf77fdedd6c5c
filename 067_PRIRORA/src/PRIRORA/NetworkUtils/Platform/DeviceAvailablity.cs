using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>   
    /// For asynchronous events that indicate 
    /// a change in configuration of a device (for example, the docking of a notebook 
    /// computer), the Availability Property indicates the current status for the 
    /// device
    /// </summary>
    public enum DeviceAvailablity : ushort
    {
        /// <summary>
        /// The members after Other count up from 1 implicitly, so Running_Full_Power is 2 and
        /// Uknown is 21. Inserting or reordering members shifts every value that follows.
        /// </summary>
        InvalidOrUndefined = 0
        , NotSet = 16 // Not set is also Other or Unknown
        , Other = 1 // Other or Unknown
        , Running_Full_Power //Running or Full Power
        , Warning
        , InTest
        , NotApplicable
        , Power_Off
        , OffLine
        , OffDuty
        , Degraded
        , Not_Installed
        , Install_Error
        , PowerSave_Unknown //Power Save -
                            // Unknown (The
                            // device is in a power save state but its exact status is unknown.
                            // )
        , PowerSave_Low_PowerMode //Power Save -
                                  // Low Power Mode(The
                                  // device is in a power save state, but is still functioning, and
                                  // may exhibit degraded performance.)
        , PowerSave_Standby // Power Save -
                            // Standby (The
                            // device is not functioning but could be brought to full power
                            // quickly.)
        , PowerSave_Warning //Power Save -
                            // Warning(The
                            // device is in a power save state, but is still functioning, and
                            // may exhibit degraded performance.)
        , Paused //Paused
        , Standby //Not Applicable
        , Uknown // Unknown or Invalid Value
    }

    /// <summary>
    /// Converts a raw UInt16 from WMI into the enum and maps any undefined value to
    /// InvalidOrUndefined.
    /// </summary>
    public static class DeviceAvailabilityEx
    {
        public static DeviceAvailablity GetDeviceAvailablity(this UInt16 val)
        {
            var result = (DeviceAvailablity)val;

            if (Enum.IsDefined(typeof(DeviceAvailablity), result))
            {
                return result;
            }
            return DeviceAvailablity.InvalidOrUndefined;
        }
    }
}
