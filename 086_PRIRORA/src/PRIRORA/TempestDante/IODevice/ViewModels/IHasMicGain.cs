namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that have a mic gain.
    /// </summary>
    public interface IHasMicGain
    {
    }
}
