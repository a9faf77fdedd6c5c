using DanteFacade;
using WelveZo.Device;

namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    /// An object that needs to find Dante devices
    /// </summary>
    public interface ILooksUpDevices
    {
        /// <summary>
        /// All known Dante devices
        /// </summary>
        IxsaRio[] AllDevices { get; }

        /// <summary>
        /// More than one device can share one device id, so an array is returned.
        /// </summary>
        IxsaRio[] GetDevices(DeviceId deviceId);
    }
}
