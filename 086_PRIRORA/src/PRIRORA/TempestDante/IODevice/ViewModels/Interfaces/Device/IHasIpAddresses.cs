namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device
{
    /// <summary>
    /// Implemented by devices that show their IP addresses.
    /// </summary>
    public interface IHasIpAddresses
    {
    }
}
