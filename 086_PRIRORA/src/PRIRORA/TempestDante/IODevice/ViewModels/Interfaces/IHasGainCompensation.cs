namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces
{
    /// <summary>
    /// A gain whose compensation shows clip flags.
    /// </summary>
    public interface IHasGainCompensation
    {
        IHasCompensationSignalClipFlags SignalClipFlags { get; }
    }
}
