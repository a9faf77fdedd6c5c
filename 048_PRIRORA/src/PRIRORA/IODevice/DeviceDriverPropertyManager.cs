using System;
using PRIRORA.SolraLor;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Provides access to properties of the device.  Multile DeviceDriverPropertyManager instances
    /// may exist for a DeviceDriverBase, so it is necessary to be referenced
    /// by an IDisposable and be disposed when done.
    /// </summary>
    public abstract class DeviceDriverPropertyManager : IDisposable
    {
        #region Construction and Destruction

        /// <summary>
        /// Creates a new DeviceDriverPropertyManager instance for the deviceDriver.  Call Dispose
        /// when done using, so that the disposed state can be properly tracked.
        /// </summary>
        /// <param name="deviceDriver">The device driver.</param>
        protected DeviceDriverPropertyManager(DeviceDriverBase deviceDriver)
        {
            DeviceDriver = deviceDriver;
        }

        public DeviceDriverBase DeviceDriver { get; private set; }

        /// <summary>
        /// Gets the <see cref="Address"/> of the device or Address.FullyMasked if no address is set.
        /// </summary>
        /// <value>The device address.</value>
        public Address DeviceAddress
        {
            get
            {
                var device = DeviceDriver;
                // A null driver or a driver without a NetHost both yield Address.FullyMasked
                // rather than throwing.
                var address = device?.NetHost;
                if (address != null)
                {
                    return address.Address;
                }

                return Address.FullyMasked;
            }
        }

        /// <summary>
        /// Gets the <see cref="SignalFlows"/> of the device.
        /// </summary>
        /// <value>The device SignalFlows.</value>
        public SignalFlows DeviceSignalFlows
        {
            // With no driver the default SignalFlows value is returned, so both capability checks
            // below report false.
            get { return DeviceDriver == null ? default(SignalFlows) : DeviceDriver.SignalFlows; }
        }

        /// <summary>
        /// Gets a value indicating whether the device can transmit to host.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if device can transmit to host; otherwise, <c>false</c>.
        /// </value>
        public bool HostCanTransmitToDevice
        {
            // This property is true when the flags include ToHost, whatever its name suggests.
            get { return DeviceSignalFlows.HasFlag(SignalFlows.Tx); }
        }

        /// <summary>
        /// Gets a value indicating whether the device host can receive from the device.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the device receiver can receive from host; otherwise, <c>false</c>.
        /// </value>
        public bool HostCanReceiveFromDevice
        {
            // This property is true when the flags include FromHost.
            get { return DeviceSignalFlows.HasFlag(SignalFlows.Rx); }
        }
        
        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool canDisposedManagedResources)
        {
            if (canDisposedManagedResources)
            {
                // Clearing the driver makes DeviceAddress fall back to Address.FullyMasked and
                // DeviceSignalFlows to the default flags after disposal.
                DeviceDriver = null;
            }
        }
    }
}
