using System;
using System.Runtime.Serialization;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Event arguments naming a device driver in the device tree.
    /// </summary>
    [DataContract]
    public class DeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Device Driver Class object.
        /// </summary>
        private readonly DeviceDriverBase deviceDriver;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceEventArgs( DeviceDriverBase driverBase )
        {
            // The field has no DataMember, so under DataContract serialization it is not written
            // out.
            deviceDriver = driverBase;
        }

        /// <summary>
        /// This is the handle for a driver that is running, and which something
        /// may wish to obtain, in order to call methods on it.
        /// </summary>
        public DeviceDriverBase DeviceDriver
        {
            get
            {
                // Can be null if null was passed to the constructor.
                return deviceDriver;
            }
        }
    }
}
