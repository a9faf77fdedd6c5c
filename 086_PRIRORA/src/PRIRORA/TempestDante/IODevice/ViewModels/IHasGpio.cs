namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that have general purpose inputs and outputs.
    /// </summary>
    public interface IHasGpio
    {
    }
}
