/*
 * Lists the display video formats, starting at 1. There is no zero member, so a field that has not
 * been set holds 0, which names no format.
 */
namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The display video format
    /// </summary>
    public enum VideoFormat
    {
        /// <summary>
        /// Members ending in DF show a fractional rate in their description: PAL24DF shows PAL23.98
        /// and Prog1080_60DF shows 1080p/59.94.
        /// </summary>
        [System.ComponentModel.Description("PAL23.98")]
        PAL24DF = 1,
        [System.ComponentModel.Description("PAL24")]
        PAL24,
        [System.ComponentModel.Description("PAL25")]
        PAL25,
        /// <summary>
        /// NTSC30DF is 4; values count on from PAL24DF at 1 in declaration order.
        /// </summary>
        [System.ComponentModel.Description("NTSC")]
        NTSC30DF,
        [System.ComponentModel.Description("720p/23.98")]
        Prog720_24DF,
        [System.ComponentModel.Description("720p/24")]
        Prog720_24,
        [System.ComponentModel.Description("720p/25")]
        Prog720_25,
        [System.ComponentModel.Description("720p/29.97")]
        Prog720_30DF,
        [System.ComponentModel.Description("720p/30")]
        Prog720_30,
        [System.ComponentModel.Description("1080p/23.98")]
        Prog1080_24DF,
        [System.ComponentModel.Description("1080p/24")]
        Prog1080_24,
        [System.ComponentModel.Description("1080p/25")]
        Prog1080_25,
        /// <summary>
        /// PAL50, at 13, comes after the 1080p formats, so values are not grouped by resolution or
        /// rate. Select by member, not by value range.
        /// </summary>
        [System.ComponentModel.Description("PAL50")]
        PAL50,
        [System.ComponentModel.Description("NTSC59.94")]
        NTSC60DF,
        [System.ComponentModel.Description("1080p/29.97")]
        Prog1080_30DF,
        [System.ComponentModel.Description("1080p/30")]
        Prog1080_30,
        [System.ComponentModel.Description("720p 50")]
        Prog720_50,
        [System.ComponentModel.Description("720p/59.94")]
        Prog720_60DF,
        [System.ComponentModel.Description("720p/60")]
        Prog720_60,
        [System.ComponentModel.Description("1080p/50")]
        Prog1080_50,
        [System.ComponentModel.Description("1080p/59.94")]
        Prog1080_60DF,
        /// <summary>
        /// Prog1080_60 is 22, the highest value.
        /// </summary>
        [System.ComponentModel.Description("1080p/60")]
        Prog1080_60
    }
}
