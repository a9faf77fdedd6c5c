namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that have phantom power.
    /// </summary>
    public interface IHasPhantomPower
    {
    }
}
