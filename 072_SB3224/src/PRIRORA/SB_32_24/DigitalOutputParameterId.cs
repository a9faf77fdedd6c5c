using PRIRORA.WelveZo;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a digital (AES) output channel.
    /// </summary>
    public enum DigitalOutputParameterId
    {
        Name,
        Label,
        ResetLabel,
        MeterSlot,
        OverloadFlag,

        [ParameterId(ParameterId.DigitalOutputMute)]
        Switch
    }
}
