namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// A pair of output channels.
    /// </summary>
    public interface IOutputChannelPairVm
    {
    }
}
