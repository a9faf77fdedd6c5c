namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device
{
    /// <summary>
    /// Implemented by devices that can recalibrate the gain compensation of all channels.
    /// </summary>
    public interface IHasRecalibrateAll
    {
    }
}
