/*
 * Lists input channel parameters for the compensated variant at VersionOne feature level, with
 * most members marked ReadOnly(true). PadAmount, Audition, both reset members and
 * UncompensatedSignalClipFlag are absent, so the numbering differs from AnalogueInputParameterId.
 * For example, LimiterIn is 13 there but 12 here, and CompensatedSignalClipFlag is 26 there but 21
 * here. Pairing the two enums by number therefore gives wrong matches, while their ParameterId
 * attributes name the same ids.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox
{
    [VersionOneStageBoxFeature]
    public enum CompensatedAudioInputChannelParameterId
    {
        /// <summary>
        /// Name, Level, LevelClipFlag, AutoPadEnable and CompensatedSignalClipFlag are the only
        /// members without ReadOnly(true).
        /// </summary>
        Name = 0,

        [ReadOnly(true)]
        Label = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        Level = 3,

        LevelClipFlag = 4,

        [ParameterId(ParameterId.InputMute)]

        [ReadOnly(true)]
        [Colour(LedColourType.Red)]
        Mute = 5,

        [ParameterId(ParameterId.AnalogueInputMode)]
        [ReadOnly(true)]
        Mode = 6,

        [ParameterId(ParameterId.MicGain)]
        [MicGainRange]
        [ReadOnly(true)]
        [Colour(LedColourType.Orange)]
        MicGain = 7,

        [LineGainRange]
        [ReadOnly(true)]
        [ParameterId(ParameterId.LineGain)]
        LineGain = 8,

        [ParameterId(ParameterId.PhantomPowerState)]
        [ReadOnly(true)]
        PhantomPower = 9,

        [ParameterId(ParameterId.PadState)]
        [ReadOnly(true)]
        Pad = 10,

        /// <summary>
        /// AutoPadEnable is 11 here but 12 in AnalogueInputParameterId, because PadAmount is
        /// absent.
        /// </summary>
        AutoPadEnable = 11,

        [ParameterId(ParameterId.LimiterEnable)]
        [ReadOnly(true)]
        LimiterIn = 12,

        [ParameterId(ParameterId.LimiterActive)]
        [ReadOnly(true)]
        LimiterActive = 13,

        [ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Orange)]
        [ReadOnly(true)]
        Attention = 14,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Owner)]
        OwnerName = 15,

        /// <summary>
        /// No member here carries SubjectToOwnership or Snapshotted, and LocalOwnership lacks
        /// ProvidesLocalOwnershipState.
        /// </summary>
        [ReadOnly(true)]
        [ParameterId(ParameterId.Owner)]
        LocalOwnership = 16,

        [ReadOnly(true)]
        [ParameterId(ParameterId.MicCompensation)]
        [MicGainCompensationRange]
        MicGainCompensationPoint = 17,

        /// <summary>
        /// Unlike its uncompensated counterpart, MicGainCompensatingTrim has no
        /// GainCompensationNullOffset here.
        /// </summary>
        [ParameterId(ParameterId.MicTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        MicGainCompensatingTrim = 18,

        [LineGainRange]
        [ParameterId(ParameterId.LineCompensation)]
        [ReadOnly(true)]
        LineGainCompensationPoint = 19,

        [ParameterId(ParameterId.LineTrim)]
        [GainCompensatingTrimRange]
        [ReadOnly(true)]
        LineGainCompensatingTrim = 20,

        /// <summary>
        /// This is the only VersionOnePointOne member.
        /// </summary>
        [ParameterId(ParameterId.CompensatedInputClip)]
        [VersionOnePointOneStageBoxFeature]
        CompensatedSignalClipFlag = 21,
    }
}
