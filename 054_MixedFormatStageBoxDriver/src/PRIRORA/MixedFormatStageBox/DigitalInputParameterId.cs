using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a mono AES input channel; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum DigitalInputParameterId
    {
        Name1 = 0,

        [ReadOnly(true)]
        Name2 = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        MeterSlot = 3,

        [ReadOnly(true)]
        SignalOverload = 4,

        [ParameterId(ParameterId.DigitalInputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        Value = 5,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 6,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 7,
    }
}
