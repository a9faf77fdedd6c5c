/*
 * Exposes the channel switch collection plus a ChannelSwitchesEnabled LED control.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasChannelSwitches
    {
        IChannelSwitchesVm ChannelSwitches { get; }

        LedAssignerControlViewModel ChannelSwitchesEnabled { get; }
    }
}
