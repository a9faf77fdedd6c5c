namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that can be reset.
    /// </summary>
    public interface IResettable
    {
    }
}
