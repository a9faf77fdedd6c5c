namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device
{
    /// <summary>
    /// Implemented by devices that have device protect.
    /// </summary>
    public interface IHasDeviceProtect
    {
    }
}
