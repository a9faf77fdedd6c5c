namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Current availability and status of the device. If this property has the value "Other", 
    /// <see href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa394087(v=vs.85).aspx#OtherAvailability" />
    /// the Device Properties dialog box does not work properly.
    /// </summary>
    public enum DeviceAvailablity
    {
        /// <summary>
        /// Values from 1 upward mirror the WMI Availability codes. 0 is local and means no value
        /// was read.
        /// </summary>
        NotSet = 0,
        Other = 1,
        Unknown = 2,
        RunningOrFullPower = 3,
        Warning = 4,
        InTest = 5,
        NotApplicable = 6,
        PowerOff = 7,
        OffLine = 8,
        OffDuty = 9,
        Degraded = 10,
        NotInstalled = 11,
        InstallError = 12,
        PowerSaveUnknown = 13,
        PowerSaveLowPowerMode = 14,
        PowerSaveStandby = 15,
        PowerCycle = 16,
        PowerSaveWarning = 17,
        Paused = 18,
        NotReady = 19,
        NotConfigured = 20,
        Quiesced = 21,
        /// <summary>
        /// These two sit outside the WMI range, so they cannot be mistaken for a reported status.
        /// </summary>
        InvalidOrUndefined = 0xFFFE,
        Error = 0xFFFF
    }
}
