using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a line-only analogue input without gain; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum AnalogueInputParameterId
    {
        Name1 = 0,

        [ReadOnly(true)]
        Name2 = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        MeterSlot = 3,

        [ReadOnly(true)]
        SignalOverload = 4,

        [ParameterId(ParameterId.InputMute)]
        [SubjectToOwnership]
        [Snapshotted]
        Ownership = 5,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 6,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 7,

        [ParameterId(ParameterId.InputAttention)]
        LedFlash = 8,

        /// <summary>
        /// The control read by 055's AnalogueInputChannelWithoutMicViewModel; the device registers no parameter for it.
        /// </summary>
        UncompensatedClipFlag = 9,
    }
}
