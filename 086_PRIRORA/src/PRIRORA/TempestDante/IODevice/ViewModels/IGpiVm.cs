/*
 * Contract for a numbered GPI with an LED switch control and property-change notification.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IGpiVm : INotifyPropertyChanged
    {
        int GpiNumber { get; set; }
        LedSwitchAssignerControlViewModel GpInput { get; }
    }
}
