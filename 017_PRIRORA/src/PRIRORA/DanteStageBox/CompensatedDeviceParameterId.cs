/*
 * Lists device-wide parameters of the compensated variant, each marked ReadOnly(true). It drops
 * AttentionClearAll, the macros and DeviceReset from DeviceParameterId, so AnyAttentionEngaged is
 * 3 here against 4 there, and OwnerName is 4 against 5.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.DanteStageBox.Annotations;

namespace PRIRORA.DanteStageBox
{
    [VersionOneStageBoxFeature]
    public enum CompensatedDeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        [OperatingLevels]
        [ReadOnly(true)]
        OperatingLevel = 0,

        [ParameterId(ParameterId.AutoPadEnable)]
        [ReadOnly(true)]
        AutoPadEnable = 1,

        [ReadOnly(true)]
        AnySignalClipped = 2,

        [ReadOnly(true)]
        AnyAttentionEngaged = 3,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Owner)]
        OwnerName = 4,

        [ReadOnly(true)]
        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        LocalOwnership = 5,

        [ReadOnly(true)]
        [ParameterId(ParameterId.DeviceProtect)]
        DeviceProtect = 6,
    }
}
