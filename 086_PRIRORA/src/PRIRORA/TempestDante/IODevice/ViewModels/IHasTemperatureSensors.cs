namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that report temperature sensors.
    /// </summary>
    public interface IHasTemperatureSensors
    {
    }
}
