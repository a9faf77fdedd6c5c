using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a compensated analogue input channel, as its parameter factory lookup
    /// registers them.
    /// </summary>
    public enum CompensatedAnalogueInputParameterId
    {
        Name,
        LocalLabel,
        ResetLabel,
        MeterState,
        SignalPresent,

        [ParameterId(ParameterId.InputMute)]
        Mute,

        [ParameterId(ParameterId.AnalogueInputMode)]
        [ProvidesAnalogueInputMode]
        Mode,

        [ParameterId(ParameterId.MicGain)]
        Gain,

        [ParameterId(ParameterId.LineGain)]
        FixedGain,

        [ParameterId(ParameterId.PhantomPowerState)]
        PhantomPower,

        [ParameterId(ParameterId.PadState)]
        PadState,

        [ParameterId(ParameterId.LimiterEnable)]
        LimiterTrimState,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        OwnershipState,

        [ParameterId(ParameterId.MicCompensation)]
        CompensatedGain,

        CompensatedFixedGain,

        [ParameterId(ParameterId.LineCompensation)]
        CompensatedPreamp,

        CompensatedFixedPreamp,

        [ParameterId(ParameterId.CompensatedInputClip)]
        NoiseCompletedFlagState,

        // Gain labels read by the view models (074); no device parameter stands behind them.
        LineGainLabel,
        MicGainLabel
    }
}
