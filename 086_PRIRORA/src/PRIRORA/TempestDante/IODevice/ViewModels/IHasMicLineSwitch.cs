namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that switch between mic and line.
    /// </summary>
    public interface IHasMicLineSwitch
    {
    }
}
