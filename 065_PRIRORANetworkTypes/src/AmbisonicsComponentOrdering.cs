/*
 * Ambisonic channel ordering conventions, FuMa or ACN, shown by their Description text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsComponentOrdering
    {
        [Description( "FuMa" )] FurseMalham = 0,
        [Description( "ACN" )] AmbisonicChannelNumber = 1,
    }
}
