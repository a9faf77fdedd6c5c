using PRIRORA.WelveZo;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of an analogue output channel: naming, metering and mute.
    /// </summary>
    public enum AnalogueOutputParameterId
    {
        Name,
        LocalLabel,
        ResetLabel,
        MeterState,
        SignalPresent,

        [ParameterId(ParameterId.OutputMute)]
        Mute
    }
}
