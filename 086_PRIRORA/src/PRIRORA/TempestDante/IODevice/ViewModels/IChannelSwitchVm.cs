/*
 * Contract for one channel switch, exposed as an LED switch control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IChannelSwitchVm
    {
        LedSwitchAssignerControlViewModel Enabled { get; }
    }
}
