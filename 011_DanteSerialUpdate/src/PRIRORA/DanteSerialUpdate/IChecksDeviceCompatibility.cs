using DanteFacade.Browsing;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Provides support for checking a device's support level.
    /// </summary>
    public interface IChecksDeviceCompatibility
    {
        /// <summary>
        /// gracePeriodMs is a ushort, so it caps at 65535 ms.
        /// </summary>
        CompatibilityResult CheckDeviceCompatibility(Device browsingDevice, ushort gracePeriodMs);
    }
    
    /// <summary>
    /// Only Compatible is a usable result; the other members give the reason a device is refused.
    /// </summary>
    public enum CompatibilityResult
    {
        /// <summary>
        /// The device is unsupported.
        /// </summary>
        Unsupported,

        /// <summary>
        /// The device's comms contract is invalid.
        /// </summary>
        InvalidDeviceCommsContract,

        /// <summary>
        /// The device's capabilities are invalid.
        /// </summary>
        InvalidDeviceComponent,
        
        /// <summary>
        /// The device is compatible.
        /// </summary>
        Compatible,
    }
}
