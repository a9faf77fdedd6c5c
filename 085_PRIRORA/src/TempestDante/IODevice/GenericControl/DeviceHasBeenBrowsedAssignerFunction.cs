using System;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

namespace TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Function to indicate that the device is accessible on the Dante network.
    /// </summary>
    internal sealed class DeviceHasBeenBrowsedAssignerFunction : DeviceStatusAssignerFunction
    {
        /// <summary>
        ///     Construct the device browsed function.
        /// </summary>
        public DeviceHasBeenBrowsedAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.StatusLed, LedValueEventArgs.Off)
        {
        }

        /// <summary>
        ///     Track the browsed status of the device.
        /// </summary>
        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // The base runs first, so DanteDeviceDriver already returns the new driver by the time
            // it is read below.
            base.HandleDeviceChanged(oldDeviceDriver);

            if (oldDeviceDriver != null)
            {
                // Unhooking the old driver stops its browse changes from refreshing a function
                // that no longer shows it.
                oldDeviceDriver.HasBeenBrowsedChanged -= HandleHasBeenBrowsedChanged;
            }

            DanteDeviceDriver danteDeviceDriver = DanteDeviceDriver;

            if (danteDeviceDriver != null)
            {
                danteDeviceDriver.HasBeenBrowsedChanged += HandleHasBeenBrowsedChanged;
            }
        }

        private void HandleHasBeenBrowsedChanged(object sender, EventArgs e)
        {
            // Refresh ends in RefreshDisplays, which reads HasBeenBrowsed again rather than
            // trusting the event.
            Refresh();
        }

        protected override void RefreshDisplays()
        {
            SendToDisplays(GetBrowsedStatus());
        }

        /// <summary>
        ///     Checks the status of the connected device.
        /// </summary>
        /// <returns>The on off status of this control.</returns>
        private LedValueEventArgs GetBrowsedStatus()
        {
            DanteDeviceDriver danteDeviceDriver = DanteDeviceDriver;

            if (danteDeviceDriver == null)
            {
                // No device is shown as off, the same state as a device that has not been browsed.
                return LedValueEventArgs.Off;
            }

            return danteDeviceDriver.HasBeenBrowsed ? LedValueEventArgs.On : LedValueEventArgs.Off;
        }

        /// <summary>
        ///     Builds the Device Has Been Browsed function.
        /// </summary>
        public class Builder : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                // The last part of the id is always 0, so regularity and index alone tell these
                // functions apart.
                return new DeviceHasBeenBrowsedAssignerFunction(new FunctionId("DeviceHasBeenBrowsed", regularity, index, 0));
            }
        }
    }
}
