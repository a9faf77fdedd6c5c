/*
 * Marks a view model that exposes an Attention LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasAttention
    {
        LedSwitchAssignerControlViewModel Attention { get; }
    }
}
