/*
 * LFO shapes for the auto-pan effect, labelled by short Description text.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AutoPanLfoShape
    {
        [Description( "Sin" )] Sin = 0,
        [Description( "Tri" )] Tri = 1,
        [Description( "SwLR" )] SwLR = 2,
        [Description( "SwRL" )] SwRL = 3,
    }
}
