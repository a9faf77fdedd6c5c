/*
 * Defines the primary source expander's detector mode and time-constant choices, each member
 * carrying display text. Time constants run from Slowest at 0 to Fastest at 4, so a higher value
 * means a faster setting.
 */
namespace PRIRORA.NetworkTypes
{
    public enum PrimarySourceExpanderDetectorMode
    {
        [System.ComponentModel.Description("Peak")]
        Peak,
        [System.ComponentModel.Description("RMS")]
        Rms,
    }

    public enum PrimarySourceExpanderTimeConstant
    {
        [System.ComponentModel.Description("Slowest")]
        Slowest,
        [System.ComponentModel.Description("Slow")]
        Slow,
        [System.ComponentModel.Description("Medium")]
        Medium,
        [System.ComponentModel.Description("Fast")]
        Fast,
        [System.ComponentModel.Description("Fastest")]
        Fastest
    }
}
