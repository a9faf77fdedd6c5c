namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by general purpose inputs and outputs that have a label.
    /// </summary>
    public interface IHasLabel
    {
    }
}
