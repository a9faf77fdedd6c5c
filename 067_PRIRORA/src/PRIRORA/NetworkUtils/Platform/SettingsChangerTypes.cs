/*
 * Declares the shared vocabulary for network adapter handling: which adapter is meant, its
 * initialisation, availability and connection states, driver error codes and detection scope. It
 * also declares the interface that adapter objects implement to report their settings and receive
 * changes, and the WCF contract served by the keep-alive service.
 */
using System.ComponentModel;
using System.ServiceModel;

namespace PRIRORA.NetworkUtils.Platform {
    /// <summary>
    /// The Description attributes hold human-readable labels; code refers to adapters by the member
    /// names.
    /// </summary>
    public enum NetAdapterId {
        [Description("Primary OCP")] OcpPrimary,
        [Description("Secondary OCP")] OcpSecondary,
        [Description("Dante Primary")] DantePrimary,
        [Description("Dante Secondary")] DanteSecondary,
        [Description("Connectivity")] Lan,
        [Description("Studio Integration")] StudioIntegration
    }

    // ReSharper disable InconsistentNaming
    public enum InitState { HardwareNotDetected, DetectedAndInitialising, InitialisedOk, InitialisationFailed };

    /// <summary>
    /// Every value is pinned explicitly, so a raw integer cast to this enum lands on the matching
    /// member. The last two sit at 65534 and 65535, well apart from the contiguous 0–21 run.
    /// </summary>
    public enum DeviceAvailablity {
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
        InvalidOrUndefined = 65534,
        Error = 65535
    }

    /// <summary>
    /// Values 0–12 are contiguous, and OtherUnknown is parked at 65535 so it cannot collide with
    /// them.
    /// </summary>
    public enum ConnStatus {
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
        OtherUnknown = 65535
    }

    /// <summary>
    /// Codes 0–31 are contiguous. The last three are int.MaxValue (0x7FFFFFFF) and the two values
    /// below it, far from that run.
    /// </summary>
    public enum ConfigManagerErrorCode {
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
        UnknownWmiValue = 0x7FFFFFFD,
        InvalidOrError = 0x7FFFFFFE,
        Unset = 0x7FFFFFFF
    }

    /// <summary>
    /// What DetectAdapters covers: LanOnly covers the LAN adapter only; every other scope (the
    /// controller asks for UserFacing, the updater for Core or Rtp) covers all adapters.
    /// </summary>
    public enum DetectionScope { LanOnly, All, UserFacing, Core, Rtp };

    // ReSharper restore InconsistentNaming

    public interface IAdapterChangeReceiver {
        /// <summary>
        /// Implementers expose their identity and current settings, and are pushed new hardware or
        /// IP settings through the two change methods.
        /// </summary>
        string GuidStr { get; }
        NetAdapterId Id { get; }
        IpSettings CurrentIpSettings { get; }
        HwSettings CurrentHwSettings { get; }

        void HardwareSettingsChanged(HwSettings newHwSettings);
        void IpSettingsChanged(IpSettings newIpSettings);
    }

    /// <summary>
    /// Marked as a WCF service contract, so only the members tagged OperationContract are exposed
    /// to remote clients.
    /// </summary>
    [ServiceContract]
    public interface IKeepAlive {
        [OperationContract]
        int KeepAliveVersion();

        [OperationContract]
        string KeepAlive(string message);

        /// <summary>
        /// IsOneWay requires a void return. The client sends the message and continues without
        /// waiting for a reply or a fault.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OneWayKeepAlive(string message);
    }
}
