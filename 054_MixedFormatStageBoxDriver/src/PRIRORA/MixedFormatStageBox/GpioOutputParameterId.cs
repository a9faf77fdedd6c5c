using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a GPO line with its own ownership.
    /// </summary>
    public enum GpioOutputParameterId
    {
        [ParameterId(ParameterId.GpoState)]
        [SubjectToOwnership]
        [Snapshotted]
        Value = 0,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 1,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 2,
    }
}
