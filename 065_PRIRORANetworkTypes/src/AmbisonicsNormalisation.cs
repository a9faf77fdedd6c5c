/*
 * Ambisonic normalisation conventions (FuMa, N3D, SN3D), with display names in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsNormalisation
    {
        [Description( "FuMa" )] FurseMalham = 0,
        [Description( "N3D" )] Normalised3D = 1,
        [Description( "SN3D" )] SemiNormalised3D = 2,
    }
}
