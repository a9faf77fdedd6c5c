/*
 * Marks a view model that exposes an AutoPadEnable LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasAutoPad
    {
        LedSwitchAssignerControlViewModel AutoPadEnable { get; }
    }
}
