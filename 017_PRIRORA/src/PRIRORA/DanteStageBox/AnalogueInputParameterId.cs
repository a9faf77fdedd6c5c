/*
 * Lists the parameters of an analogue input channel as an enum with explicit values 0 to 26. Each
 * member can carry attributes that map it to a shared ParameterId, mark it ReadOnly(true), or tag
 * it with markers such as Snapshotted, SubjectToOwnership, MicModeOnly, range attributes or a
 * Colour. The type itself is tagged OriginalStageBoxFeature. Members added later carry their own
 * version attributes.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox
{
    [OriginalStageBoxFeature]
    public enum AnalogueInputParameterId
    {
        /// <summary>
        /// Every value is set explicitly, so reordering members leaves each number unchanged. Name,
        /// Level and LevelClipFlag carry no attributes at all.
        /// </summary>
        Name = 0,

        /// <summary>
        /// Label and ResetLabel use System.ComponentModel's ReadOnlyAttribute with true, the same
        /// marker used on other display-only members below.
        /// </summary>
        [ReadOnly(true)]
        Label = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        Level = 3,

        LevelClipFlag = 4,

        /// <summary>
        /// Mute is the only member here coloured red.
        /// </summary>
        [ParameterId(ParameterId.InputMute)]

        [SubjectToOwnership]
        [IODevice.Behaviours.Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 5,

        [ParameterId(ParameterId.AnalogueInputMode)]
        [Snapshotted]

        [ProvidesAnalogueInputMode]
        [ReadOnlyDuringAudition]
        [SubjectToOwnership]
        Mode = 6,

        [ParameterId(ParameterId.MicGain)]
        [Snapshotted]

        [ReadOnlyDuringAudition]
        [Colour(LedColourType.Orange)]
        [SubjectToOwnership]
        [MicGainRange]
        MicGain = 7,

        [ParameterId(ParameterId.LineGain)]
        [Snapshotted]

        [SubjectToOwnership]
        [LineGainRange]
        LineGain = 8,

        [ParameterId(ParameterId.PhantomPowerState)]
        [Snapshotted]

        [SubjectToOwnership]
        [MicModeOnly]
        PhantomPower = 9,

        [ParameterId(ParameterId.PadState)]
        [Snapshotted]

        [ReadOnlyDuringAudition]
        [ReadOnlyWhileAutoPadEngaged]
        [SubjectToOwnership]
        [MicModeOnly]
        Pad = 10,

        /// <summary>
        /// PadAmount has no ParameterId mapping. It is read-only, mic-mode only and tagged
        /// MicGainPadAmount.
        /// </summary>
        [MicGainPadAmount]
        [ReadOnly(true)]
        [MicModeOnly]
        PadAmount = 11,

        AutoPadEnable = 12,

        /// <summary>
        /// Every member from LimiterIn to ResetLineGainCompensation except Attention carries
        /// VersionOneStageBoxFeature on top of the type's OriginalStageBoxFeature.
        /// </summary>
        [ParameterId(ParameterId.LimiterEnable)]
        [Snapshotted]

        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        LimiterIn = 13,

        [ParameterId(ParameterId.LimiterActive)]
        [ReadOnly(true)]

        [VersionOneStageBoxFeature]
        LimiterActive = 14,

        [ParameterId(ParameterId.InputAttention)]
        [Colour(LedColourType.Orange)]

        Attention = 15,

        [ParameterId(ParameterId.AuditionState)]
        [Colour(LedColourType.Orange)]

        [ProvidesAuditionModeState]
        [MicModeOnly]
        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        Audition = 16,

        /// <summary>
        /// OwnerName and LocalOwnership both map to ParameterId.Owner, so Owner is not tied to one
        /// member here.
        /// </summary>
        [ParameterId(ParameterId.Owner)]

        [VersionOneStageBoxFeature]
        OwnerName = 17,

        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.Owner)]
        [ReadOnlyDuringAudition]
        [Snapshotted]
        [ProvidesLocalOwnershipState]
        LocalOwnership = 18,

        [SubjectToOwnership]
        [MicGainCompensationRange]
        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.MicCompensation)]
        [Snapshotted]
        MicGainCompensationPoint = 19,

        /// <summary>
        /// The mic resetter names MicGain and MicGainCompensationPoint with 10, matching
        /// GainCompensationNullOffset(10) on MicGainCompensatingTrim. The line resetter below
        /// passes 0, and LineGainCompensatingTrim has no null-offset attribute.
        /// </summary>
        [GainCompensationResetter(AnalogueInputParameterId.MicGain, AnalogueInputParameterId.MicGainCompensationPoint, 10)]

        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        ResetMicGainCompensation = 20,

        [ParameterId(ParameterId.MicTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        [GainCompensationNullOffset(10)]
        [VersionOneStageBoxFeature]
        MicGainCompensatingTrim = 21,

        /// <summary>
        /// LineGainCompensationPoint reuses LineGainRange, while the mic compensation point has
        /// MicGainCompensationRange.
        /// </summary>
        [LineGainRange]
        [SubjectToOwnership]
        [VersionOneStageBoxFeature]
        [ParameterId(ParameterId.LineCompensation)]
        [Snapshotted]
        LineGainCompensationPoint = 22,

        [ParameterId(ParameterId.LineTrim)]
        [ReadOnly(true)]
        [GainCompensatingTrimRange]
        [VersionOneStageBoxFeature]
        LineGainCompensatingTrim = 23,

        [SubjectToOwnership]
        [GainCompensationResetter(AnalogueInputParameterId.LineGain, AnalogueInputParameterId.LineGainCompensationPoint, 0)]
        [VersionOneStageBoxFeature]
        ResetLineGainCompensation = 24,

        /// <summary>
        /// The two clip flags are the only VersionOnePointOne members; they map to AdcClip and
        /// CompensatedInputClip.
        /// </summary>
        [VersionOnePointOneStageBoxFeature]
        [ParameterId(ParameterId.AdcClip)]
        UncompensatedSignalClipFlag = 25,

        [VersionOnePointOneStageBoxFeature]
        [ParameterId(ParameterId.CompensatedInputClip)]
        CompensatedSignalClipFlag = 26,
    }
}
