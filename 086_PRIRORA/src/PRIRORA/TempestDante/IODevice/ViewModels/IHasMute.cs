namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that can be muted.
    /// </summary>
    public interface IHasMute
    {
    }
}
