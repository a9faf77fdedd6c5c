using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a line-only analogue input with gain; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum AnalogueInputWithLineGainParameterId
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

        [ParameterId(ParameterId.LineGain)]
        [SubjectToOwnership]
        [Snapshotted]
        Gain = 6,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 7,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 8,

        [ParameterId(ParameterId.InputAttention)]
        LedFlash = 9,

        /// <summary>
        /// The control read by 055's AnalogueInputChannelWithLineGainViewModel; the device registers no parameter for it.
        /// </summary>
        UncompensatedSignalClipFlag = 10,
    }
}
