/*
 * Contract for a numbered module exposing an IsFitted LED control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IDanteModuleVm
    {
        int Number { get; }

        LedAssignerControlViewModel IsFitted { get; }
    }
}
