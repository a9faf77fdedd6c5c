namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces.Device
{
    /// <summary>
    /// Implemented by devices with a sample rate converter on their second Dante module.
    /// </summary>
    public interface IHasSrcOnSecondDanteModule
    {
    }
}
