/*
 * Marks a view model that exposes an input/output channels view model.
 */
namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasChannels
    {
        IChannelsVm Channels { get; }
    }
}
