using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a mono AES output channel; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum DigitalOutputParameterId
    {
        Name1 = 0,

        [ReadOnly(true)]
        Name2 = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        MeterSlot = 3,

        [ReadOnly(true)]
        SignalOverload = 4,

        [ParameterId(ParameterId.DigitalOutputMute)]
        [Snapshotted]
        Mute = 5,
    }
}
