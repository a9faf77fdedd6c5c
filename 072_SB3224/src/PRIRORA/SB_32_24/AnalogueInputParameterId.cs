using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.SB_32_24.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of an analogue input channel, as its parameter factory lookup registers them.
    /// </summary>
    public enum AnalogueInputParameterId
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

        ValueState,

        [ParameterId(ParameterId.InputAttention)]
        Attention,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        OwnershipState,

        [ParameterId(ParameterId.MicCompensation)]
        CompensatedGain,

        [ParameterId(ParameterId.MicTrim)]
        CompensatingTrimGain,

        [GainCompensationResetter(Gain, CompensatedGain, 10)]
        ResetGainCompensation,

        [ParameterId(ParameterId.LineCompensation)]
        CompensatedPreamp,

        [ParameterId(ParameterId.LineTrim)]
        CompensatingTrimPreamp,

        [GainCompensationResetter(FixedGain, CompensatedPreamp, 0)]
        ResetPreampCompensation,
        NoiseCompletedFlagState,

        [ParameterId(ParameterId.CompensatedInputClip)]
        ClippedCompletedFlagState,

        // Gain labels read by the view models (074); no device parameter stands behind them.
        CompensatedLineInGainLabel,
        CompensatedMicInGainLabel
    }
}
