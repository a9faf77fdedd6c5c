namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that report power supplies.
    /// </summary>
    public interface IHasPsus
    {
    }
}
