/*
 * Shows whether a Dante device driver has been browsed, as an on/off LED switch. Each time the
 * assigned driver changes, the HasBeenBrowsedChanged subscription moves from the old driver to the
 * new one. Every flag change calls Refresh, which through RefreshDisplays sends On or Off to the
 * displays. With no driver, the value is Off. The nested Factory builds one instance for each
 * regularity and index, under the function name "DeviceHasBeenBrowsed" with sub-index 0.
 */
using System;
using System.ComponentModel.Composition;
using DanteFacade.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Construction;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;
using PRIRORA.TempestDante.IODevice.GenericControl.Construction;
using PRIRORA.UtilsLib.Platform.Composition;
using TempestDante.IODevice.GenericControl;

namespace TempestDante.IODevice.GenericControl {
    /// <summary>
    /// Displays whether a device has been browsed, as an LED
    /// </summary>
	internal sealed class DeviceHasBeenBrowsedAssignerFunction : DeviceStatusAssignerFunction {
        /// <summary>
        /// The base handling runs first, so DanteDeviceDriver already returns the new driver when
        /// it is read below.
        /// </summary>
        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver) {
            base.HandleDeviceChanged(oldDeviceDriver);

            // Unsubscribing from the old driver stops its flag changes from refreshing this
            // function.
            if (oldDeviceDriver != null)
                oldDeviceDriver.HasBeenBrowsedChanged -= HandleHasBeenBrowsedChanged;

            // The new driver may be null, for example when no device is assigned; in that case
            // nothing is subscribed.
            DanteDeviceDriver deviceDriver = DanteDeviceDriver;
            if (deviceDriver != null)
                deviceDriver.HasBeenBrowsedChanged += HandleHasBeenBrowsedChanged;
        }

        /// <summary>
        /// Displays start out with the LED Off until the first refresh.
        /// </summary>
        public DeviceHasBeenBrowsedAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.DisplayAsSwitch, LedValueEventArgs.Off) { }

        /// <summary>
        /// Called when the device's browsed state changes
        /// </summary>
        private void HandleHasBeenBrowsedChanged(object sender, EventArgs e) => Refresh();

        // refreshes all displays
        protected override void RefreshDisplays() => SendToDisplays(GetHasBeenBrowsedValue());

        /// <summary>
        /// Resolves the LED value for the device's browsed state
        /// </summary>
        private LedValueEventArgs GetHasBeenBrowsedValue() => DanteDeviceDriver == null || !DanteDeviceDriver.HasBeenBrowsed ? LedValueEventArgs.Off : LedValueEventArgs.On;

        /// <summary>
        /// A builder like this is registered by Composer; each call to Build creates a separate
        /// function for the given regularity and index.
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) => new DeviceHasBeenBrowsedAssignerFunction(new FunctionId("DeviceHasBeenBrowsed", regularity, index, 0));
        }
    }
}
