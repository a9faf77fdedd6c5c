using System;
using System.ComponentModel;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
  /// <summary>
  /// Parameter identifiers.
  /// </summary>
  /// <remarks>
  /// All parameters are defined as mandatory and always present unless explicitly noted as 
  /// Optional.
  /// All communications MUST use the appropriate network byte ordering on all platforms.
  /// All strings MUST be encoded using ASCII, although ascii-encoding any numeric parameters
  /// should be avoided for efficiency. All strings MUST have context defined lengths and are
  /// NOT EXPECTED to be zero-terminated (except where explicitly noted).
  ///
  /// 16-BIT INTEGER: uint16_t, big-endian
  /// 32-BIT INTEGER: uint32_t, big-endian
  /// ASCII: std::ascii_string
  /// FLOAT: float, big-endian
  /// BOOLEAN: BYTE (0x00 = false; non-0x00 = true)
  /// BYTE_ARRAY: std::vector<byte>
  ///
  /// - Bulk status is an internal-only helper parameter that can be used to determine the liveness of
  ///   a given connection and validity of the local state. *It is not intended for direct control or
  ///   metering.*
  /// - Parameter lengths are sufficient to account for any headroom a gain parameter may experience.
  /// </remarks>
  [OriginalFeature]
  public enum ParameterId
  {
    /// <summary>
    /// These numbers are the protocol's parameter identifiers, so existing values must not be
    /// renumbered. The numbers 3, 29 to 31, 43, 45 and 46 are unassigned. Bulk status has no Type
    /// because it is internal-only.
    /// </summary>
    [Description("Bulk status")]
    BulkStatus = 0,
    /// <summary>
    /// Only the enum-level OriginalFeature applies here. Per-member feature attributes begin at
    /// AuditionState.
    /// </summary>
    [Description("ADC signal clip"), PerChannel(true), Type(typeof (bool))]
    AdcClip = 1,
    [Description("Channel colour"), PerChannel(true), Type(typeof (Colour))]
    ChannelColour = 2,
    [Description("GPI state"), PerChannel(true), Type(typeof (bool))]
    GpiState = 4,
    [Description("GPO state"), PerChannel(true), Type(typeof (bool)), Resettable(true),
     BypassBuffering(true)]
    GpoState = 5,
    /// <summary>
    /// Deprecated but kept, so ID 6 stays taken. ChannelLock at 17 is the other deprecated entry.
    /// </summary>
    [Description("GPIO lock"), DeprecatedInVersionOne, Type(typeof (bool))]
    GpioLock = 6,
    [Description("Analogue input mode"), PerChannel(true), Type(typeof (AnalogueInputMode)),
     Resettable(true)]
    AnalogueInputMode = 7,
    /// <summary>
    /// MicCompensation at 33 lists the same three dependencies and the same 100 ms cost. Keep the
    /// two in step when editing either.
    /// </summary>
    [Description("Mic gain"), PerChannel(true), Type(typeof (float)), Resettable(true), WorkCost(100u),
     Dependency(ParameterId.AutoPadEnable),
     Dependency(ParameterId.PadState),
     Dependency(ParameterId.OperatingLevel)]
    MicGain = 8,
    /// <summary>
    /// Mirrors LineCompensation at 35, which also depends only on OperatingLevel.
    /// </summary>
    [Description("Line gain"), PerChannel(true), Type(typeof (float)), Resettable(true), WorkCost(100u),
     Dependency(ParameterId.OperatingLevel)]
    LineGain = 9,
    [Description("Phantom power"), PerChannel(true), Type(typeof (bool)), Resettable(true), WorkCost(75u)]
    PhantomPowerState = 10,
    [Description("Pad"), PerChannel(true), Type(typeof (bool)), Resettable(true), WorkCost(110u)]
    PadState = 11,
    [Description("Limiter enable"), PerChannel(true), Type(typeof (bool)), Resettable(true)]
    LimiterEnable = 12,
    [Description("Limiter active"), PerChannel(true), Type(typeof (bool))]
    LimiterActive = 13,
    /// <summary>
    /// Applies to the whole device rather than per channel, yet both gain and both compensation
    /// parameters depend on it.
    /// </summary>
    [Description("Operating level"), Type(typeof (int)), WorkCost(100u)]
    OperatingLevel = 14,
    [Description("Input attention"), PerChannel(true), Type(typeof (bool)), Resettable(true), WorkCost(25u)]
    InputAttention = 15,
    [Description("Output attention"), PerChannel(true), Type(typeof (bool)), Resettable(true)]
    OutputAttention = 16,
    [Description("Channel lock"), PerChannel(true), Type(typeof (bool)), DeprecatedInVersionOne]
    ChannelLock = 17,
    [Description("Device protected"), Type(typeof (bool))]
    DeviceProtect = 18,
    /// <summary>
    /// Applies to the whole device. MicGain and MicCompensation depend on it.
    /// </summary>
    [Description("Automatic pad enable"), Type(typeof (bool)), Resettable(true)]
    AutoPadEnable = 19,
    [Description("PSU status"), PerChannel(true), Type(typeof (bool))]
    PsuStatus = 20,
    /// <summary>
    /// Typed as int, so negative readings can be represented.
    /// </summary>
    [Description("Temperature"), PerChannel(true), Type(typeof (int))]
    Temperature = 21,
    [Description("Fan speed"), PerChannel(true), Type(typeof (uint))]
    FanSpeed = 22,
    [Description("Fan status"), PerChannel(true), Type(typeof (bool))]
    FanStatus = 23,
    [Description("Input mute"), PerChannel(true), Type(typeof (bool)), Resettable(true), WorkCost(25u)]
    InputMute = 24,
    [Description("Output mute"), PerChannel(true), Type(typeof (bool)), Resettable(true), WorkCost(25u)]
    OutputMute = 25,
    [Description("Audition"), PerChannel(true), Type(typeof (bool)), Resettable(true), VersionOneFeature]
    AuditionState = 26,
    /// <summary>
    /// At 125 ms this carries the largest WorkCost declared in this enum.
    /// </summary>
    [Description("Owner"), Type(typeof (Ownership.Owner)), Resettable(true), VersionOneFeature, WorkCost(125u),
     DereferencedByOwnershipDomain(true)]
    Owner = 27,
    [Description("Compensated input signal clip"), PerChannel(true), Type(typeof (bool)), VersionOneFeature]
    CompensatedInputClip = 28,
    //Removal System parameters (30)
    //Removal audio settings parameters (31)
    [Description("Serial data"), Type(typeof (byte[])), StatelessStream(true), BypassBuffering(true)]
    SerialData = 32,
    [Description("Mic compensation"), PerChannel(true), Type(typeof (float)), WorkCost(100u), VersionOneFeature,
     Resettable(true),
     Dependency(ParameterId.AutoPadEnable),
     Dependency(ParameterId.PadState),
     Dependency(ParameterId.OperatingLevel)]
    MicCompensation = 33,
    /// <summary>
    /// Has no WorkCost, so the 15 ms default applies. Unlike MicCompensation, it is not Resettable.
    /// </summary>
    [Description("Mic trim"), PerChannel(true), Type(typeof (float)), VersionOneFeature]
    MicTrim = 34,
    [Description("Line compensation"), PerChannel(true), Type(typeof (float)), Resettable(true), WorkCost(100u),
     VersionOneFeature,
     Dependency(ParameterId.OperatingLevel)]
    LineCompensation = 35,
    /// <summary>
    /// Same shape as MicTrim: it is not Resettable and has no WorkCost.
    /// </summary>
    [Description("Line trim"), PerChannel(true), Type(typeof (float)), VersionOneFeature]
    LineTrim = 36,
    [Description("Digital Input mute"), PerChannel(true), Type(typeof (bool)), Resettable(true),
     VersionOneDotOneFeature,
     WorkCost(25u)]
    DigitalInputMute = 37,
    [Description("Digital Output mute"), PerChannel(true), Type(typeof (bool)), Resettable(true),
     VersionOneDotOneFeature,
     WorkCost(25u)]
    DigitalOutputMute = 38,
    [Description("Input SRC"), PerChannel(true), Type(typeof (bool)), Resettable(true), VersionOneDotOneFeature]
    InputSrc = 39,
    [Description("Output SRC"), PerChannel(true), Type(typeof (bool)), Resettable(true), VersionOneDotOneFeature]
    OutputSrc = 40,
    /// <summary>
    /// The only SRC entry here that is not Resettable.
    /// </summary>
    [Description("Device SRC"), PerChannel(true), Type(typeof (bool)), VersionOneDotOneFeature]
    DeviceSrc = 41,
    [Description("Input SRC Clock Source"), PerChannel(true), Type(typeof (bool)), Resettable(true), 
     VersionOneDotOneFeature]
    InputSrcClockSource = 42,
    //section 43 reserved for future use
    [Description("Digital Input Enable"), PerChannel(true), Type(typeof (bool)), Resettable(true), 
     VersionOneDotOneFeature, WorkCost(100u)]
    DigitalInputEnable = 44,
    //section 45 reserved for future use
    //section 46 reserved for future use
    [Description("Network Switch Link Enable"), Type(typeof (bool)), VersionOneDotOneFeature]
    NetworkSwitchLinkEnable = 47,
    [Description("Brooklyn Fitted"), PerChannel(true), Type(typeof (bool)), VersionOneDotOneFeature]
    BrooklynFitted = 48,
    [Description("GPIO Fitted"), Type(typeof (bool)), VersionOneDotTwoFeature]
    GpioFitted = 49,
    /// <summary>
    /// Added in 1.3, the same version as EventId.
    /// </summary>
    [Description("Event Count"), PerChannel(true), Type(typeof (uint)), VersionOneDotThreeFeature]
    EventCount = 50, 
  }
}
