/*
 * Speaker layouts for the multi-speaker ambisonics decoder, shown by their Description text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsDecoderMultiSpeakerFormat
    {
        [Description( "4.0" )] Standard40 = 0,
        [Description( "4.0.4" )] Standard404 = 1,
        /// <summary>
        /// The number is a position, not a channel count: Standard51 is stored as 2 and displays
        /// "5.1".
        /// </summary>
        [Description( "5.1" )] Standard51 = 2,
        [Description( "5.1.2" )] Standard512 = 3,
        [Description( "5.1.4" )] Standard514 = 4,
        [Description( "7.1" )] Standard71 = 5,
        [Description( "7.1.2" )] Standard712 = 6,
        [Description( "7.1.4" )] Standard714 = 7,
    }
}
