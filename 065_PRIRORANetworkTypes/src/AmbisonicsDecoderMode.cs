/*
 * Ambisonics decoder mode choices, with display text in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsDecoderMode
    {
        [Description( "Dual-Band" )] DualBand = 0,
        [Description( "In-Phase" )] InPhase = 1,
    }
}
