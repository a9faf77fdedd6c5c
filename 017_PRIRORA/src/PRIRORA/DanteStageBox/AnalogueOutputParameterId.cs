/*
 * Lists an analogue output channel's parameters as an enum with explicit values 0 to 6, using
 * ParameterId, ReadOnly, Snapshotted and Colour attributes. No member carries ownership or version
 * attributes.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DanteStageBox
{
    [OriginalStageBoxFeature]
    public enum AnalogueOutputParameterId
    {
        Name = 0,

        [ReadOnly(true)]
        Label = 1,

        [ReadOnly(true)]
        ResetLabel = 2,

        Level = 3,

        SignalClipFlag = 4,

        [ParameterId(ParameterId.OutputAttention)]
        [Colour(LedColourType.Orange)]
        Attention = 5,

        [ParameterId(ParameterId.OutputMute)]
        [Snapshotted]
        [Colour(LedColourType.Red)]
        Mute = 6,
    }
}
