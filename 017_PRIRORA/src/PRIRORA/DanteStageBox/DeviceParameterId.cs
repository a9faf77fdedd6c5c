/*
 * Lists device-wide parameters as an enum with explicit values 0 to 16. Settings map to shared
 * ParameterIds. AnySignalClipped and AnyAttentionEngaged are read-only. Other members are tagged
 * SwitchMacro, ChannelOwnershipMacro or GpoOwnershipMacro. Version attributes mark members beyond
 * the type's OriginalStageBoxFeature.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.DanteStageBox.Annotations;

namespace PRIRORA.DanteStageBox
{
    [OriginalStageBoxFeature]
    public enum DeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        [OperatingLevels]
        [SubjectToOwnership]
        [Snapshotted]
        OperatingLevel = 0,

        [ParameterId(ParameterId.AutoPadEnable)]
        [Snapshotted]

        [SubjectToOwnership]
        AutoPadEnable = 1,

        [ReadOnly(true)]
        AnySignalClipped = 2,

        /// <summary>
        /// AttentionClearAll is the only SwitchMacro given false; ResetAllGainCompensation and
        /// RecalibrateAll pass true.
        /// </summary>
        [SwitchMacro(false)]
        AttentionClearAll = 3,

        [ReadOnly(true)]
        AnyAttentionEngaged = 4,

        [ParameterId(ParameterId.Owner)]
        [VersionOneStageBoxFeature]
        OwnerName = 5,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]

        [Snapshotted]
        [VersionOneStageBoxFeature]
        LocalOwnership = 6,

        /// <summary>
        /// The three channel ownership macros are VersionOne, while the three matching GPO macros
        /// below are VersionOnePointOne.
        /// </summary>
        [ChannelOwnershipMacro]
        [VersionOneStageBoxFeature]
        OwnAllUnownedChannels = 7,

        [ChannelOwnershipMacro]
        [VersionOneStageBoxFeature]
        OwnOrTakeAllChannels = 8,

        [ChannelOwnershipMacro]
        [VersionOneStageBoxFeature]
        ReleaseAllOwnedChannels = 9,

        [SwitchMacro(true)]
        [VersionOneStageBoxFeature]
        ResetAllGainCompensation = 10,

        [SwitchMacro(true)]
        [VersionOneStageBoxFeature]
        RecalibrateAll = 11,

        [GpoOwnershipMacro]
        [VersionOnePointOneStageBoxFeature]
        OwnAllUnownedGpos = 12,

        [GpoOwnershipMacro]
        [VersionOnePointOneStageBoxFeature]
        OwnOrTakeAllGpos = 13,

        [GpoOwnershipMacro]
        [VersionOnePointOneStageBoxFeature]
        ReleaseAllOwnedGpos = 14,

        [ReadOnly(true)]
        [ParameterId(ParameterId.DeviceProtect)]
        DeviceProtect = 15,

        /// <summary>
        /// DeviceReset has neither a ParameterId nor a version attribute, only SubjectToOwnership.
        /// </summary>
        [SubjectToOwnership]
        DeviceReset = 16,
    }
}
