namespace PRIRORA.SB_16_12
{
    using WelveZo;
    using WelveZo.Annotations;
    using Annotations;

    // Parameter ids of the SB 16.12 units. Members are spelled as the driver's parameter factory
    // lookups register them; each member that reaches the device names its parameter through the
    // ParameterId attribute. The device-level owner members carry none: the owner parameter is
    // keyed by ownership domain, and the device-level parameters builder gives none.

    /// <summary>
    /// Device-wide parameters of the full variant (A).
    /// </summary>
    public enum DeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        DeviceIdAttribute,

        OverheatFlagAttribute,

        [SwitchMacro(false)]
        PowerSupplyState,

        FanFailFlagAttribute,

        [SwitchMacro(true)]
        SecondaryPowerSupplyState,

        OwnerAttribute,

        [ProvidesLocalOwnershipState]
        LocalOwnershipAttribute,

        [ChannelOwnershipMacro]
        OwnAllUnownedDomains,

        [ChannelOwnershipMacro]
        OwnOrTakeAllDomains,

        [ChannelOwnershipMacro]
        ReleaseAllOwnedDomains,

        [ParameterId(ParameterId.DeviceProtect)]
        IdentifyAttribute,

        ResetDevice,
    }

    /// <summary>
    /// Device-wide parameters of the compensated variant (B).
    /// </summary>
    public enum CompensatedDeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        DeviceIdAttribute,

        OverheatFlagAttribute,

        FanFailFlagAttribute,

        OwnerAttribute,

        [ProvidesLocalOwnershipState]
        LocalOwnershipAttribute,

        [ParameterId(ParameterId.DeviceProtect)]
        IdentifyAttribute,
    }

    public enum AnalogueInputParameterId
    {
        NameAttribute,
        LocalNameAttribute,
        LocalNameReset,
        ProtocolMeterSlotId,
        OverloadFlagAttribute,

        [ParameterId(ParameterId.InputMute)]
        LockGainControlFontAttribute,

        [ParameterId(ParameterId.AnalogueInputMode)]
        [ProvidesAnalogueInputMode]
        Src,

        [ParameterId(ParameterId.MicGain)]
        Gain,

        [ParameterId(ParameterId.LineGain)]
        CompensatedGain,

        [ParameterId(ParameterId.PhantomPowerState)]
        Phase,

        [ParameterId(ParameterId.PadState)]
        InvertPhase,

        DelaySamples,

        [ParameterId(ParameterId.InputAttention)]
        MuteAttribute,

        [ParameterId(ParameterId.Owner)]
        OwnerAttribute,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        LocalOwnershipAttribute,

        [ParameterId(ParameterId.MicCompensation)]
        TrimGain,

        [ParameterId(ParameterId.MicTrim)]
        CompensatedTrimGain,

        [GainCompensationResetter(Gain, TrimGain, 10)]
        ResetGainCompensation,

        [ParameterId(ParameterId.LineCompensation)]
        CompensatedPhantomPower,

        [ParameterId(ParameterId.LineTrim)]
        CompensatedCompensatingTrimGain,

        [GainCompensationResetter(CompensatedGain, CompensatedPhantomPower, 0)]
        CompensatedResetGainCompensation,

        [ParameterId(ParameterId.AdcClip)]
        IsMicOpen,

        [ParameterId(ParameterId.CompensatedInputClip)]
        IsCut,

        // Gain labels the 071 view models show; no driver parameter stands behind them.
        MicGainLabel,
        LineGainLabel,
    }

    public enum CompensatedAnalogueInputParameterId
    {
        NameAttribute,
        LocalNameAttribute,
        LocalNameReset,
        ProtocolMeterSlotId,
        OverloadFlagAttribute,

        [ParameterId(ParameterId.InputMute)]
        LockGainControlFontAttribute,

        [ParameterId(ParameterId.AnalogueInputMode)]
        Src,

        [ParameterId(ParameterId.MicGain)]
        Gain,

        [ParameterId(ParameterId.LineGain)]
        TrimGain,

        [ParameterId(ParameterId.PhantomPowerState)]
        Phase,

        [ParameterId(ParameterId.PadState)]
        InvertPhase,

        [ParameterId(ParameterId.InputAttention)]
        MuteAttribute,

        [ParameterId(ParameterId.Owner)]
        OwnerAttribute,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        LocalOwnershipAttribute,

        [ParameterId(ParameterId.MicCompensation)]
        CompensatedGain,

        [ParameterId(ParameterId.MicTrim)]
        CompensatingTrimGain,

        [ParameterId(ParameterId.LineCompensation)]
        CompensatedTrimGain,

        [ParameterId(ParameterId.LineTrim)]
        CompensatingPhantomPower,

        [ParameterId(ParameterId.CompensatedInputClip)]
        IsCompensatedMicOpen,

        // Gain labels the 071 view models show; no driver parameter stands behind them.
        normGainLabel,
        normMicGainLabel,
    }

    public enum AnalogueOutputParameterId
    {
        NameAttribute,
        LocalNameAttribute,
        LocalNameReset,
        ProtocolMeterSlotId,
        OverloadFlagAttribute,

        [ParameterId(ParameterId.OutputMute)]
        MuteAttribute,
    }

    public enum DigitalInputParameterId
    {
        NameAttribute,
        LocalNameAttribute,
        LocalNameReset,
        ProtocolMeterSlotId,
        OverloadFlagAttribute,

        [ParameterId(ParameterId.DigitalInputMute)]
        MuteAttribute,

        [ParameterId(ParameterId.Owner)]
        OwnerAttribute,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        LocalOwnershipAttribute,
    }

    public enum DigitalOutputParameterId
    {
        BrandLabel,
        TailLabel,
        ResetLabel,
        MeterSlot,
        Overload,

        [ParameterId(ParameterId.DigitalOutputMute)]
        Polarity,
    }

    /// <summary>
    /// The switch that puts a pair of digital inputs in place of analogue inputs.
    /// </summary>
    public enum ChannelSwitchInputParameterId
    {
        [ParameterId(ParameterId.DigitalInputEnable)]
        LocalOwnership,
    }

    public enum DanteModuleParameterId
    {
        [ParameterId(ParameterId.BrooklynFitted)]
        AvailabilityAttribute,
    }

    public enum DanteModuleWithSrcParameterId
    {
        [ParameterId(ParameterId.BrooklynFitted)]
        AvailabilityAttribute,

        [ParameterId(ParameterId.DeviceSrc)]
        Src,
    }

    public enum DiagnosticEventParameterId
    {
        [ParameterId(ParameterId.EventCount)]
        EventCount,
    }
}
