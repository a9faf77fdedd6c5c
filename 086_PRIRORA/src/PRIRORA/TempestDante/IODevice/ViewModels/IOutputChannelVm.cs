namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// An output channel.
    /// </summary>
    public interface IOutputChannelVm
    {
        int ChannelNumber { get; }
    }
}
