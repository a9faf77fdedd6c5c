/*
 * Declares a sealed factory for enum parameter controllers over AnalogueInputMode, adding nothing
 * to its generic base.
 */
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.GenericControl.Construction;

namespace PRIRORA.TempestDante.IODevice.GenericControl.Construction
{
    public sealed class AnalogueInputModeParameterControllerFactory : EnumParameterControllerFactory<AnalogueInputMode>
    {
    }
}
