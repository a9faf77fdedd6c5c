using PRIRORA.WelveZo;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a channel switch, which puts a pair of digital inputs in place of a pair of
    /// analogue inputs.
    /// </summary>
    public enum ChannelSwitchInputParameterId
    {
        [ParameterId(ParameterId.DigitalInputEnable)]
        SourceSelect,

        Auto
    }
}
