namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces
{
    /// <summary>
    /// A gain whose compensation can be recalibrated.
    /// </summary>
    public interface IHasGainCompensationCalibration
    {
    }
}
