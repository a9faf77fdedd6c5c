namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that have a pad.
    /// </summary>
    public interface IHasPad
    {
    }
}
