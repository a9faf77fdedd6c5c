using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// Read-only mirror of the input channel for the compensated device; the numbering skips
    /// PadAmount and Audition, so values differ from AnalogueInputParameterId from AutoPadEnable
    /// onward.
    /// </summary>
    [VersionOneStageBoxFeature]
    public enum CompensatedAudioInputChannelParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        Level = 3,

        LevelClipFlag = 4,

        [ParameterId(ParameterId.Channel_Mute)]

        [ReadOnly(true)]
        [Colour(LedColourType.MutedOrDisabled_Red)]
        Mute = 5,

        [ParameterId(ParameterId.Channel_Mode)]
        [ReadOnly(true)]
        Mode = 6,

        [ParameterId(ParameterId.Channel_MicGain)]
        [MicGainRange]
        [ReadOnly(true)]
        [Colour(LedColourType.Override_Orange)]
        MicGain = 7,

        [LineGainRange]
        [ReadOnly(true)]
        [ParameterId(ParameterId.Channel_LineGain)]
        LineGain = 8,

        [ParameterId(ParameterId.Channel_PhantomPower)]
        [ReadOnly(true)]
        PhantomPower = 9,

        [ParameterId(ParameterId.Channel_Pad)]
        [ReadOnly(true)]
        Pad = 10,

        /// <summary>
        /// Has no attributes, so unlike its neighbours it is not marked read-only.
        /// </summary>
        AutoPadEnable = 11,

        [ParameterId(ParameterId.Channel_LimiterInput)]
        [ReadOnly(true)]
        LimiterIn = 12,

        [ParameterId(ParameterId.Channel_ActiveLimiter)]
        [ReadOnly(true)]
        LimiterActive = 13,

        [ParameterId(ParameterId.Channel_Attention)]
        [Colour(LedColourType.Override_Orange)]
        [ReadOnly(true)]
        Attention = 14,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Channel_Owner)]
        OwnerName = 15,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Channel_Owner)]
        LocalOwnership = 16,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Channel_MicGainCompensationPoint)]
        [MicGainCompensationRange]
        MicGainCompensationPoint = 17,

        [ParameterId(ParameterId.Channel_MicGainCompensatingTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        MicGainCompensatingTrim = 18,

        [LineGainRange]
        [ParameterId(ParameterId.Channel_LineGainCompensationPoint)]
        [ReadOnly(true)]
        LineGainCompensationPoint = 19,

        [ParameterId(ParameterId.Channel_LineGainCompensatingTrim)]
        [GainCompensatingTrimRange]
        [ReadOnly(true)]
        LineGainCompensatingTrim = 20,

        /// <summary>
        /// The only member here needing version 1.1, and the only one with no ReadOnly attribute
        /// apart from the unmapped ones.
        /// </summary>
        [ParameterId(ParameterId.Channel_CompensatedSignalClipFlag)]
        [VersionOnePointOneStageBoxFeature]
        CompensatedSignalClipFlag = 21,
    }
}
