/*
 * Multi-speaker ambisonics decoder types, identified by explicit numbers and Description display
 * text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsMultiSpeakerDecoderType
    {
        [Description( "Emigrator" )] Emigrator = 0,
        [Description( "Decopro" )] Decopro = 1,
        [Description( "Wigware" )] Wigware = 2,
    }
}
