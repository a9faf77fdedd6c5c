/*
 * Speaker pair width setting for the ambisonics decoder; Normal is 0, the default.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsDecoderSpeakerPairWidth
    {
        [Description( "Normal" )] Normal = 0,
        [Description( "Narrow" )] Narrow = 1,
        [Description( "Wide" )] Wide = 2,
    }
}
