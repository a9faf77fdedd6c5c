namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by digital inputs that have a sample rate converter.
    /// </summary>
    public interface IHasSrcInput
    {
    }
}
