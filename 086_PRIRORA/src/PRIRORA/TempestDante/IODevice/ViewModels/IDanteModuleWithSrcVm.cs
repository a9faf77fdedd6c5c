/*
 * Extends the module contract with a switchable SrcEnabled LED control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IDanteModuleWithSrcVm : IDanteModuleVm
    {
        LedSwitchAssignerControlViewModel SrcEnabled { get; }
    }
}
