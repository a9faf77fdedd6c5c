/*
 * Selects the HRTF data set for binaural ambisonics; Description holds the display text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsBinauralHrtfData
    {
        [Description( "MIT Compact" )] MitCompact = 0,
        [Description( "FHK Neumann KU 100" )] FhkNeumannKu100 = 1,
    }
}
