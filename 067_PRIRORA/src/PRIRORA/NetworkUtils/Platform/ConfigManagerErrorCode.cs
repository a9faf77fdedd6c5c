using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Set by adapter driver to indicate current state.
    /// </summary>
    public enum ConfigManagerErrorCode
    {
        /// <summary>
        /// Value is not yet set
        /// </summary>
        Unset = -1,

        /// <summary>
        ///   Bad WMI value 
        /// </summary>
        UnknownWmiValue = -2,

        /// <summary>
        ///  This device is
        /// working properly.
        /// </summary>
        ThisDeviceIsWorkingProperly = 0,

        /// <summary>
        /// This device is
        /// not configured correctly.      (Code 1)
        /// </summary>
        ThisDeviceIsNotConfiguredCorrectly = 1,

        /// <summary>
        ///  Windows cannot
        /// load the driver for this device   (Code 2)
        /// </summary>
        WindowsCannotLoadTheDriverForThisDevice = 2,

        /// <summary>
        ///  Driver for this
        /// device might be corrupted, or
        /// the system may be
        /// low on memory or
        /// other resources.
        ///  (Code 3)
        /// </summary>
        DriverForThisDeviceMightBeCorruptedOrTheSystemIsLowOnMemoryOrOtherResources = 3,

        /// <summary>
        /// This device is not 
        /// working properly because one of
        /// its drivers or the
        /// registry might be
        ///corrupted.       (Code 4)
        /// </summary>
        ThisDeviceIsNotWorkingProperlyBecauseOneOfItsDriversOrTheRegistryIsCorrupted = 4,

        /// <summary>
        /// The driver for this device
        /// might be corrupted, 
        /// or the system may
        /// be low on memory or 
        /// other resources.     (Code 5)
        /// </summary>
        TheDriverForThisDeviceIsCorruptedOrLowOnMemoryOrOtherResources = 5,

        /// <summary>
        ///  This device is 
        /// disabled.    (Code 6)
        /// </summary>
        ThisDeviceIsDisabled = 6,

        /// <summary>
        ///  This device 
        /// cannot find 
        /// enough free resources 
        /// that it can use.   (Code 9)
        /// </summary>
        ThisDeviceCannotFindEnoughFreeResourcesThatItCanUse = 9,

        /// <summary>
        /// Windows cannot 
        /// verify this device's
        /// resources.   (Code 10)
        /// </summary>
        WindowdCannotVerifyThisDevicesResources = 10,

        /// <summary>
        /// This device cannot 
        /// work properly until 
        /// you restart your computer.    (Code 11)
        /// </summary>
        ThisDeviceCannotWorkProperlyUntillYouRestartYourComputer = 11,

        /// <summary>
        /// This device is not working 
        /// properly because Windows cannot 
        /// load the necessary driver.    (Code 12)
        /// </summary>
        ThisDeviceIsNotWorkingProperlyBecauseWindowsCannotLoadTheNecessaryDriver = 12,

        /// <summary>
        /// Windows cannot identify all of the 
        /// resources that this device uses.
        ///(Code 14)
        /// </summary>
        WindowsCannotIdentifyAllTheResourcesThatThisDeviceUses = 14,

        /// <summary>
        /// Windows is attempting to 
        /// remove the device
        ///(Code 15)
        /// </summary>
        WindowsIsAttemptingToRemoveTheDevice = 15,

        /// <summary>  
        /// Windows cannot start
        /// this hardware device 
        /// because its configuration information 
        /// (in the registry) is incomplete or damaged. 
        /// To fix the problem, click Update Driver.
        ///(Code 16)
        /// </summary>
        WindowsCannotStartThisHardwareDeviceBecauseItsConfigurationInformationIsIncompleteOrDamaged = 16,

        /// <summary>
        /// Windows cannot 
        /// identify this hardware device 
        /// because it does not 
        /// have a valid hardware
        /// identification number.To
        /// fix the problem,click Properties,
        /// and then reinstall the hardware
        /// device (Code 17)
        /// </summary>
        WindowsCannotIdentifyThisHardwareDeviceBecauseItDoesNotHaveAValidHardwareIdentificationNumber = 17,

        /// <summary>
        /// Windows cannot start
        /// this device because its 
        /// configuration information 
        /// (in the registry) might be
        /// incomplete or damaged.    (Code 18)
        /// </summary>
        WindowsCannotStartThisDeviceBecauseItsConfigurationInformationMightBeIncompleteOrDamaged = 18,

        /// <summary>
        /// Windows cannot 
        ///access this 
        ///hardware device 
        ///because its operating 
        ///system configuration 
        ///information (in the registry)
        ///is incomplete or damaged. To 
        ///fix the problem, click 
        ///Update Driver.    (Code 19)
        /// </summary>
        WindowCannotAccessThisHardwareDeviceBecauseItsOperatingSystemConfigurationInformationIsIncompleteOrDamaged = 19,

        /// <summary>
        /// Enumeration of the driver 
        ///for this device was disabled. 
        ///to fix the problem, click Update Driver.
        ///(Code 20)
        /// </summary>
        EnumerationOfTheDriverForThisDeviceWasDisabled = 20,

        /// <summary>
        /// A Kernel32 registry entry is missing.
        ///(Code 21)
        /// </summary>
        KernerlEntryMissing = 21,

        /// <summary>
        /// Windows cannot stop this device because it has 
        ///dependent child devices. Stop the child devices 
        ///first, and then try again to stop the parent device.
        ///To display the device stack, on the View menu, click Devices by Connection.
        ///(Code 22)
        /// </summary>
        DeviceDependentChildDevices = 22,

        /// <summary>
        /// This device is not working properly. 
        ///Windows has stopped this device for reliability reasons.
        ///(Code 24)
        /// </summary>
        DeviceNotWorkingWinStopUnstableDevice = 24,

        /// <summary>
        /// This device is not working properly because 
        ///the BIOS reports that the device is not 
        ///configured correctly.
        ///(Code 28)
        /// </summary>
        DeviceBiosReportsNotCorrectlyConfigured = 28,

        /// <summary>
        /// The IRQ translator failed to translate resources.
        ///(Code 29)
        /// </summary>
        IRQTranslateFailedToTranslateResources = 29,
        /// <summary>
        /// These members follow straight on from the documented codes, and their numeric values
        /// must stay fixed because raw values are cast straight into this enum.
        /// </summary>
        DeviceDoesNotHaveValidLogConfig = 30,
        DeviceDisabledBecauseFirmwareDidNotAllocResources = 31,
        CannotComplyWithCurrSettings = 32,
        ThisDeviceCannotFindEnoughFreeResources = 33,
        CannotDetermineWhichResourcesAreRequired = 34,
        DeviceConfigurationInfoIsInvalidOrDamaged = 35,
        BIOSCannotGiveDeviceItsConfig = 36,
        TranlationErrorBetweenIrqTypes = 37,

        /// <summary>
        /// Failure to load and initialize preloaded driver
        /// </summary>
        WindowsCannotLoadPreloadDriver = 38,
        WindowsCannotGetDeviceResourceRequirements = 39,
        LoaderEntryIsBrokenOrMissing = 40,
        VxDLoaderCannotLoadTheDriverForThisDevice = 41,
        VxDLoaderCannotDynamicallyLinkTheDriver = 42,
        UnableToLoadSafeMode = 43,
        DeviceReportedProblem = 44,
        CannotStartStandAloneHardwareDevice = 45,
        HardwareDeviceNotConnected = 46,
        WindowsIsPreparingThisDeviceForUse = 47,
        WindowsCannotStartAsItIsPrivate = 48,
        RestartTheComputer = 49,
        PossibleRegistryOrFSError = 50
    }

    /// <summary>
    /// Casts a raw UInt32 to the enum. Values it does not define become UnknownWmiValue, so Unset
    /// is never produced by this conversion.
    /// </summary>
    public static class ConfigManagerErrorCodeEx
    {
        public static ConfigManagerErrorCode GetConfigManagerErrorCode(this UInt32 val)
        {
            // A UInt32 above int.MaxValue wraps to a negative value on the cast. It then fails
            // IsDefined unless it lands on -1 or -2.
            var result = (ConfigManagerErrorCode)val;

            if (Enum.IsDefined(typeof(ConfigManagerErrorCode), result))
            {
                return result;
            }
            return ConfigManagerErrorCode.UnknownWmiValue;
        }
    }
}
