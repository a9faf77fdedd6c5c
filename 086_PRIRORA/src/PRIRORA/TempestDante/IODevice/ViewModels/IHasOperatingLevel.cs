namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that have an operating level.
    /// </summary>
    public interface IHasOperatingLevel
    {
    }
}
