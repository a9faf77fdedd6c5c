namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces
{
    /// <summary>
    /// Device ownership that also covers the general purpose outputs.
    /// </summary>
    public interface IHasOwnershipGpos
    {
    }
}
