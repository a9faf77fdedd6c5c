namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that have a line gain.
    /// </summary>
    public interface IHasLineGain
    {
    }
}
