/*
 * Contract for a numbered GPO with an LED switch control and property-change notification.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IGpoVm : INotifyPropertyChanged
    {

        int GpoNumber { get; set; }

        LedSwitchAssignerControlViewModel GpOutput { get; }
    }
}
