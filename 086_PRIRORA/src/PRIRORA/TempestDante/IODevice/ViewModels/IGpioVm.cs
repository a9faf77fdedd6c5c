/*
 * Contract for GPIO: the full GPI/GPO range, a Fitted switch and an ownership flag.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IGpioVm : INotifyPropertyChanged
    {
        IGpioRangeVm GpioAll { get; }
        LedSwitchAssignerControlViewModel Fitted { get; }
        bool HasOwnership { get; }
    }
}
