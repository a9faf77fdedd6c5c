/*
 * Nominal ratio choices for Blitzer, with Description display text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum BlitzerNominalRatio
    {
        [Description( "1:1" )] One = 0,
        [Description( "1.5:1" )] OneFive = 1,
        [Description( "2:1" )] Two = 2,
        [Description( "3:1" )] Three = 3,
        [Description( "4:1" )] Four = 4,
        /// <summary>
        /// Values are positions, not ratios: Six is stored as 5 and shown as "6:1", and Blitz, at
        /// 9, is the last.
        /// </summary>
        [Description( "6:1" )] Six = 5,
        [Description( "8:1" )] Eight = 6,
        [Description( "10:1" )] Ten = 7,
        [Description( "20:1" )] Twenty = 8,
        [Description( "BLITZ!" )] Blitz = 9,
    }
}
