namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by view models whose controls are subject to ownership.
    /// </summary>
    public interface IOwnable
    {
        IOwnership Ownership { get; }
    }
}
