/*
 * Marks a view model that exposes an AnySignalClipped LED control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasChannelSignalLevels
    {
        LedAssignerControlViewModel AnySignalClipped { get; }
    }
}
