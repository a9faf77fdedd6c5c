using PRIRORA.AssignerLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Represents an element of device control that is attached to a device driver.
    /// </summary>
    public interface IDeviceControlComponent
    {
        /// <summary>
        /// Set to null when the component has no driver attached.
        /// </summary>
        DeviceDriverBase DeviceDriver { get; set; }
    }
}
