/*
 * Where the ambisonics decoder sends its output; MultiSpeaker is 0, the default.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsDecoderOutputTarget
    {
        [Description( "Multi-Speaker" )] MultiSpeaker = 0,
        [Description( "Binaural" )] Binaural = 1,
        [Description( "Crosstalk Cancelled" )] CrosstalkCancelled = 2,
    }
}
