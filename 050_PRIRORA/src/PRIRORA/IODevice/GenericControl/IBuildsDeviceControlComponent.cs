using PRIRORA.AssignerLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Represents a factory that builds a component that controls a device.
    /// </summary>
    public interface IBuildsDeviceControlComponent
    {
        /// <summary>
        /// Creates a component for one regular of the given regularity.
        /// </summary>
        IDeviceControlComponent Build(AssignerRegularity regularity, int regular);
    }
}
