namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces
{
    /// <summary>
    /// Implemented by channels that have a limiter.
    /// </summary>
    public interface IHasLimiter
    {
    }
}
