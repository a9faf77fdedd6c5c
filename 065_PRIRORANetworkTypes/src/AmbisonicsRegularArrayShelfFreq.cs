/*
 * Shelf frequency choices stored as indexes, not hertz: Centre400Hz is 0 and Centre700Hz is 3.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsRegularArrayShelfFreq
    {
        [Description( "400Hz" )] Centre400Hz = 0,
        [Description( "500Hz" )] Centre500Hz = 1,
        [Description( "600Hz" )] Centre600Hz = 2,
        [Description( "700Hz" )] Centre700Hz = 3,
    }
}
