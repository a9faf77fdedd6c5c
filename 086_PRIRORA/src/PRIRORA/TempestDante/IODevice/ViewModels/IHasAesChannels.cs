/*
 * Marks a view model that exposes an AES channels view model.
 */
namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public interface IHasAesChannels
    {
        IAesChannelsVm AesChannels { get; }
    }
}
