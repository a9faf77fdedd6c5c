using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a mic-capable analogue input; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum AnalogueInputWithMicParameterId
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

        [ParameterId(ParameterId.AnalogueInputMode)]
        [ProvidesAnalogueInputMode]
        [SubjectToOwnership]
        [Snapshotted]
        InputMode = 6,

        [ParameterId(ParameterId.MicGain)]
        [SubjectToOwnership]
        [Snapshotted]
        Gain = 7,

        [ParameterId(ParameterId.PhantomPowerState)]
        [SubjectToOwnership]
        [MicModeOnly]
        [Snapshotted]
        Phantom = 8,

        [ParameterId(ParameterId.PadState)]
        [SubjectToOwnership]
        [MicModeOnly]
        [Snapshotted]
        Pad = 9,

        BufferSize = 10,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 11,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 12,

        [ParameterId(ParameterId.InputAttention)]
        LedFlash = 13,

        /// <summary>
        /// The control read by 055's AnalogueInputChannelWithMicViewModel; the device registers no parameter for it.
        /// </summary>
        UncompensatedClipFlag = 14,
    }
}
