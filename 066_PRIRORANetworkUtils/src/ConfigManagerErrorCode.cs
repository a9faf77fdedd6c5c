/*
 * Names the Windows device configuration manager error codes, 0 to 31, as given on the WMI page
 * linked on the enum, plus three more values of its own for an unknown, an invalid and an unset
 * code.
 */
namespace PRIRORA.NetworkUtils
{
    /// <summary> <see href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa394353(v=vs.85).aspx#properties" /> </summary>
    public enum ConfigManagerErrorCode
    {
        DeviceOk = 0,
        DeviceNotConfiguredCorrectly = 1,
        CannotLoadDriver = 2,
        DriverCorruptedOrLowResources = 3,
        DeviceOrRegistryCorrupted = 4,
        DriverResourceError = 5,
        BootConfigConflict = 6,
        CannotFilter = 7,
        LoaderMissing = 8,
        FirmwareError = 9,
        DeviceCannotStart = 10,
        DeviceFailed = 11,
        NotEnoughFreeResources = 12,
        CannotVerifyResources = 13,
        OsRestartNeededForDevice = 14,
        ReEnumerationProblem = 15,
        CannotIdentifyREsources = 16,
        UnknownResourceType = 17,
        DriverReinstallNeeded = 18,
        VxdLoaderFailure = 19,
        RegistryPossblyCorrupt = 20,
        DriverFailureOsIsRemovingDevice = 21,
        DeviceIsDisabled = 22,
        DriverFailure = 23,
        DeviceNotPresent = 24,
        DeviceBeingSetupByWindowsCode25 = 25,
        DeviceBeingSetupByWindowsCode26 = 26,
        NoValidLogConfiguration = 27,
        DeviceDriversNotInstalled = 28,
        DeviceFirmwareResourceError = 29,
        DeviceIrqConflict = 30,
        DeviceNotWorkingDriversNotLoaded = 31,
        /// <summary>
        /// These three values sit at the top of the int range (int.MaxValue minus 2, minus 1, and
        /// int.MaxValue itself), well clear of the 0 to 31 codes.
        /// </summary>
        UnknownWmiValue = 2147483645,
        InvalidOrError = 2147483646,
        Unset = 2147483647,
    }
}
