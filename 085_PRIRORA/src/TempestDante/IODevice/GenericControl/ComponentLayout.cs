/*
 * Keeps a function's output tied to the manufacturer-versions status of whichever routing device
 * the current Dante device driver hosts. When the driver changes, the routing-device-changed
 * subscription moves to the new driver's host, and the status subscription moves to that host's
 * current routing device. Every routing-device or status change triggers Refresh. Subclasses read
 * the latest status through QueryManufacturerVersionsStatus.
 */
using System;

using DanteFacade.ConMon;

using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

namespace TempestDante.IODevice.GenericControl
{
    internal abstract class ManufacturerVersionsAssignerFunction : DeviceStatusAssignerFunction
    {
        /// <summary>
        /// Routing device whose status event is currently subscribed, kept so the handler can be
        /// detached from it before switching.
        /// </summary>
        RoutingDevice routingDevice;

        protected ManufacturerVersionsAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs valueEventArgs = null) : base(functionId, displayAs, valueEventArgs)
        {
        }

        /// <summary>
        /// QueryManufacturerVersionsStatus yields false when there is no routing device or status, so output waits until
        /// a status is known.
        /// </summary>
        protected override Boolean CanGenerateOutput => base.CanGenerateOutput && QueryManufacturerVersionsStatus(status => status != null);

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            UpdateRoutingDeviceHostSubscription(oldDeviceDriver);
            UpdateRoutingDeviceSubscription();

            // Runs after both subscriptions are updated, so routingDevice already reflects the new
            // driver when the base handling runs.
            base.HandleDeviceChanged(oldDeviceDriver);
        }

        void UpdateRoutingDeviceHostSubscription(DanteDeviceDriver oldDeviceDriver)
        {
            if (oldDeviceDriver != null)
                oldDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged -= OnRoutingDeviceChanged;

            if (DanteDeviceDriver != null)
                DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged += OnRoutingDeviceChanged;
        }

        void UpdateRoutingDeviceSubscription()
        {
            if (routingDevice != null)
                routingDevice.ManufacturerVersionsHandler.StatusChanged -= OnManufacturerVersionsStatusChanged;

            // A null driver or host without a device leaves routingDevice null and nothing
            // subscribed.
            routingDevice = DanteDeviceDriver?.DanteRoutingDeviceHost.RoutingDevice;
            if (routingDevice != null)
                routingDevice.ManufacturerVersionsHandler.StatusChanged += OnManufacturerVersionsStatusChanged;
        }

        /// <summary>
        /// Returns default(TResult) when there is no device or status, so a Boolean selector yields
        /// false and a reference-type selector yields null.
        /// </summary>
        protected TResult QueryManufacturerVersionsStatus<TResult>(System.Func<DeviceManufacturerVersionsStatus, TResult> selector)
        {
            if (routingDevice == null)
                return default(TResult);

            DeviceManufacturerVersionsStatus status = routingDevice.ManufacturerVersionsHandler.LatestStatus;
            if (status == null)
                return default(TResult);

            return selector(status);
        }

        void OnRoutingDeviceChanged(Object sender, EventArgs e) {
            // Re-subscribes before Refresh so the output reads the new device's status.
            UpdateRoutingDeviceSubscription();
            Refresh();
        }

        void OnManufacturerVersionsStatusChanged(Object sender, EventArgs e) => Refresh();
    }
}
