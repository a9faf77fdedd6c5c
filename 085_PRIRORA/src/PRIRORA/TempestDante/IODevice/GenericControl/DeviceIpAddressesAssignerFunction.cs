/*
 * Shows a device's Dante IP address strings on displays as a string list and keeps that list
 * current. Setting DeviceDriver moves the online and network-connection subscriptions from the old
 * driver to the new one, updates output validity and sends the list at once. After that, each
 * online or connection change sends it again. Output is invalid whenever no Dante driver is
 * attached, and input is ignored.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.AssignerLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    /// <summary>
    ///     Outputs the list of device IP address as strings.
    /// </summary>
    public sealed class DeviceIpAddressesAssignerFunction : AssignerFunction, IDeviceControlComponent
    {
        /// <summary>
        /// Holds the driver only when the assigned one is a DanteDeviceDriver; any other type is
        /// stored as null.
        /// </summary>
        private DanteDeviceDriver deviceDriver;

        /// <summary>
        ///     Construct base object.
        /// </summary>
        public DeviceIpAddressesAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.DisplayAsStringList, null, InputValidity.InputInvalid, GetOutputValidity(null), DisplayUnits.DisplayUnitsUnknown, LedColourType.Green, true)
        {
        }

        /// <summary>
        /// Static so the base constructor call can use it; no driver exists there yet, so a new
        /// instance starts with invalid output.
        /// </summary>
        private static OutputValidity GetOutputValidity(DanteDeviceDriver danteDeviceDriver)
        {
            return danteDeviceDriver == null ? OutputValidity.OutputInvalid : OutputValidity.OutputValid;
        }

        /// <summary>
        ///     The device associated with this control.
        /// </summary>
        public PRIRORA.IODevice.DeviceDriverBase DeviceDriver
        {
            get => deviceDriver;

            set
            {
                // Reassigning the same driver returns early, so handlers are not subscribed twice
                // and displays are not sent the list again.
                if (ReferenceEquals(value, deviceDriver))
                {
                    return;
                }

                if (deviceDriver != null)
                {
                    // Unhooking the old driver first stops its later events from sending a list
                    // for the wrong device.
                    deviceDriver.NetworkConnectionsChanged -= HandleNetworkConnectionsChanged;
                    deviceDriver.IsOnlineChanged -= HandleIsOnlineChanged;
                }

                // A non-Dante driver becomes null here, so the function then acts as if no device
                // were assigned.
                deviceDriver = value as DanteDeviceDriver;

                if (deviceDriver != null)
                {
                    deviceDriver.IsOnlineChanged += HandleIsOnlineChanged;
                    deviceDriver.NetworkConnectionsChanged += HandleNetworkConnectionsChanged;
                }

                // Also runs when the driver is cleared, which turns the output invalid.
                UpdateOutputValidity();

                SendIpAddresses();
            }
        }

        private List<String> GetIpAddressStrings()
        {
            // Null when no Dante driver is attached; otherwise one entry per network connection,
            // as built by the extension method.
            return deviceDriver?.GetIpAddressStrings();
        }


        /// <summary>
        ///     Sets the output validity based on the connection status of the device.
        /// </summary>
        private void UpdateOutputValidity()
        {
            SetOutputValidity(GetOutputValidity(deviceDriver), true);
        }

        private void SendIpAddresses()
        {
            // With no driver attached, the event carries a null list.
            SendToDisplays(new StringListValueEventArgs(GetIpAddressStrings()));
        }

        private void HandleNetworkConnectionsChanged(object sender, EventArgs e)
        {
            SendIpAddresses();
        }

        private void HandleIsOnlineChanged(object sender, EventArgs e)
        {
            SendIpAddresses();
        }

        /// <summary>
        ///     Output only function therefore Inputs do nothing.
        /// </summary>
        /// <param name="e">Unused.</param>
        protected override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        ///     Factory for building device IP address strings.
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                // Every instance gets the "DeviceIpAddresses" name with sub-index 0; only
                // regularity and index vary.
                return new DeviceIpAddressesAssignerFunction(new FunctionId("DeviceIpAddresses", regularity, index, 0));
            }
        }
    }
}
