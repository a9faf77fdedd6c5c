/*
 * Virtual speaker layouts for binaural ambisonics, with display text in Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsBinauralVirtualSpeakerArray
    {
        [Description( "Horizontal 4" )] TwoDimRegular4 = 0,
        [Description( "Horizontal 8" )] TwoDimRegular8 = 1,
        [Description( "Horizontal 12" )] TwoDimRegular12 = 2,
        [Description( "Horizontal 24" )] TwoDimRegular24 = 3,
        /// <summary>
        /// Stored values are list positions, not speaker counts: ThreeDimRegular6 is stored as 4
        /// and shown as "3D 6 (Octahedron)".
        /// </summary>
        [Description( "3D 6 (Octahedron)" )] ThreeDimRegular6 = 4,
        [Description( "3D 8 (Cube)" )] ThreeDimRegular8 = 5,
        [Description( "3D 12 (Icosahedron)" )] ThreeDimRegular12 = 6,
    }
}
