using PRIRORA.DanteDotNet;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Provides method to check any aspect of a detected device.
    /// </summary>
    public interface IChecksDetectedDevices
    {
        /// <summary>
        /// Checks if a detected device is suitable.
        /// </summary>
        bool CheckDevice(DanteDeviceDriver danteDevice);
    }
}
