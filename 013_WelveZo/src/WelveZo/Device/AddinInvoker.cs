namespace WelveZo.Device {
    using System;
    using DanteFacade;
    using PRIRORA.WelveZo.Device;

    /// <summary>
    ///     The MockDeviceSystem-Only version of a Device Lookup Device.
    /// </summary>
    internal abstract class AddinInvoker : ILooksUpDevices {
        // Cannot be built externally
        protected AddinInvoker() { }

        /// <summary>
        ///     Gets all the Devices on the network currently.
        /// </summary>
        IxsaRio[] ILooksUpDevices.AllDevices => throw new NotSupportedException();

        /// <summary>
        ///     Gets any devices with the specified DeviceId.
        /// </summary>
        /// <param name="deviceId">The DeviceId to find device matches with.</param>
        /// <returns>Any matching Devices, or an empty array.</returns>
        IxsaRio[] ILooksUpDevices.GetDevices(DeviceId deviceId) {
            // Always throws, never returns an empty array, whatever the documented contract on the
            // interface says.
            throw new NotSupportedException();
        }
    }
}
