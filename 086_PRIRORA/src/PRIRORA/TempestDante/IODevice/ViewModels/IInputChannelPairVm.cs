namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// A pair of input channels.
    /// </summary>
    public interface IInputChannelPairVm
    {
    }
}
