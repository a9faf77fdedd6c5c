/*
 * Lists channel formats. Each Description gives the label text, and HasTopSpeakers or
 * HasSideSpeakers marks a format that ChannelModesUtilities leaves out of its valid list unless
 * Options supports those speakers.
 */
using System.ComponentModel;

namespace PRIRORA.DisplayUtils
{
    public enum ChannelModes
    {
        /// <summary>
        /// None is the zero value, so it is the default for an unset mode, and its label is empty.
        /// </summary>
        [Description("")]
        None,
        [Description("Mono")]
        Mono,
        [Description("Stereo")]
        Stereo,
        [Description("LCR")]
        LCR,
        [Description("4.0")]
        FourNought,
        [Description("5.1")]
        FiveOne,
        [Description("7.1")]
        [HasSideSpeakers(true)]
        SevenOne,
        [Description("5.1.2")]
        [HasTopSpeakers(true)]
        FiveOneTwo,
        [Description("5.1.4")]
        [HasTopSpeakers(true)]
        FiveOneFour,
        [Description("7.1.2")]
        [HasTopSpeakers(true)]
        [HasSideSpeakers(true)]
        SevenOneTwo,
        [Description("7.1.4")]
        [HasTopSpeakers(true)]
        [HasSideSpeakers(true)]
        SevenOneFour,
        [Description("4.0.4")]
        [HasTopSpeakers(true)]
        FourZeroFour,

        /// <summary>
        /// The wide modes carry no speaker attributes and have no FormatId; their leg counts come
        /// from the switch in GetNumLegs.
        /// </summary>
        [Description("4-Wide")]
        FourWide,
        [Description("8-Wide")]
        EightWide,
        [Description("12-Wide")]
        TwelveWide,
        [Description("16-Wide")]
        SixteenWide,
        [Description("24-Wide")]
        TwentyfourWide
    }
}
