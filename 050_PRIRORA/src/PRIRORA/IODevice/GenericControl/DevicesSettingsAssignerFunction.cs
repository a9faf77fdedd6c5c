/*
 * Publishes the settings of every device in a device collection as one value with restricted
 * display. The constructor takes the initial value as a snapshot. After that, integration and
 * removal events from the collection, and any input of the settings value type, each rebuild the
 * array from the collection and send it to the displays. Input of any other type is traced but
 * otherwise ignored.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Representation of integrated devices' settings. Sends the settings of all hosted devices to the displays
    /// whenever devices are integrated or removed, or a refresh is requested.
    /// </summary>
    public sealed class DevicesSettingsAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DevicesSettingsAssignerFunction");

        /// <summary>
        /// Every snapshot is taken from this collection; the function subscribes to its events and
        /// never unsubscribes.
        /// </summary>
        private readonly DeviceCollection deviceCollection;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DevicesSettingsAssignerFunction(
            AssignerRegularity regularity, int regular, int index, DeviceCollection deviceCollection)
            : base(
            "DevicesSettings", regularity, regular, index, NetworkTypes.DisplayAs.Restricted,
            new DevicesSettingsValueEventArgs(deviceCollection.Settings().ToArray()), 
            InputValidity.Valid, OutputValidity.Valid)
        {
            this.deviceCollection = deviceCollection;

            // The events are hooked only after the field is assigned, so the handlers always find
            // the collection set.
            this.deviceCollection.HostedDeviceIntegrated += OnDeviceIntegrated;
            this.deviceCollection.RemovedDevice += OnDeviceRemoved;
        }

        private void SendSettingsToDisplays()
        {
            // ToArray materializes the settings at send time, so each send reflects the collection
            // as it is at that moment.
            SendToDisplays(new DevicesSettingsValueEventArgs(deviceCollection.Settings().ToArray()));
        }

        private void OnDeviceIntegrated(object sender, EventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "{0} has been notified that hosted devices have changed", Id);
            SendSettingsToDisplays();
        }

        private void OnDeviceRemoved(object sender, DeviceEventArgs deviceEventArgs)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "{0} has been notified that a hosted device has been removed.", Id);
            SendSettingsToDisplays();
        }

        protected override void Input(ValueEventArgs e)
        {
            // This trace entry is written for every input, including input that does not lead to a
            // refresh.
            trace.TraceEvent(TraceEventType.Information, 0, "{0} got request to refresh", Id);

            // The content of the input is not used; its type alone requests a refresh.
            if (e is DevicesSettingsValueEventArgs)
            {
                SendSettingsToDisplays();
            }
        }
    }
}
