namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// An input channel.
    /// </summary>
    public interface IInputChannelVm
    {
        int ChannelNumber { get; }
    }
}
