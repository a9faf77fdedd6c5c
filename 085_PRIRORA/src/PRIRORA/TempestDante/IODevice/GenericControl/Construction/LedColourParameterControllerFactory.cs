/*
 * Declares a sealed factory for enum parameter controllers over LedColourType, with no members of
 * its own.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl.Construction;

namespace PRIRORA.TempestDante.IODevice.GenericControl.Construction
{
    public sealed class LedColourParameterControllerFactory : EnumParameterControllerFactory<LedColourType>
    {
    }
}
