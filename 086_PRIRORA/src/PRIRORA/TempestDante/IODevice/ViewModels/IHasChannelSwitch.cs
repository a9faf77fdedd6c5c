/*
 * Marks a view model that exposes a single channel switch view model.
 */
namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasChannelSwitch
    {
        IChannelSwitchVm Switch { get; }
    }
}
