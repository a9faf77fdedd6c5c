/*
 * Processing blocks that automation can address, with display text in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AutoBlock
    {
        /// <summary>
        /// Invalid is 0, so an unset or default value reads as Invalid.
        /// </summary>
        [Description( "Invalid" )] Invalid = 0,
        [Description( "Input" )] Input = 1,
        [Description( "EQ" )] EQ = 2,
        [Description( "Dynamics" )] Dynamics = 3,
        [Description( "Delay" )] Delay = 4,
        [Description( "Fader" )] Fader = 5,
        [Description( "Aux" )] Aux = 6,
        [Description( "Bus" )] Bus = 7,
        [Description( "Pan" )] Pan = 8,
    }
}
