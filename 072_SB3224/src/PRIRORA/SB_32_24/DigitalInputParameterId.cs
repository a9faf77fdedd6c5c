using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a digital (AES) input channel.
    /// </summary>
    public enum DigitalInputParameterId
    {
        Name,
        Label,
        ResetLabel,
        MeterSlot,
        OverloadFlag,

        [ParameterId(ParameterId.DigitalInputMute)]
        Switch,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        OwnerState
    }
}
