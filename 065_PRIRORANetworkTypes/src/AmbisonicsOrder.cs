/*
 * Ambisonics order, where First is stored as 0 and Second as 1.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsOrder
    {
        [Description( "1st" )] First = 0,
        [Description( "2nd" )] Second = 1,
    }
}
