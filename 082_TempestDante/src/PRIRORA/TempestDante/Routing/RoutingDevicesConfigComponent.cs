using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.Routing
{
    /// <summary>
    /// Base class for components that need to take configuration actions related to routing devices.
    /// </summary>
    /// <remarks>It is a MEF import satisfied notification class, bear that in mind before trying to use an instance of this class before the MEF container has been successfully composed.</remarks>
    public abstract class RoutingDevicesConfigComponent : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected RoutingDevicesConfigComponent()
        {
        }

        /// <summary>
        /// Subscribe to events in <see cref="Devices" />.
        /// </summary>
        private void SubscribeToDevices()
        {
            // Only devices created after composition are reported; devices that already exist at
            // subscription time get no registered callback here.
            Devices.DeviceCreated += this.OnDeviceCreated;
            Devices.DeviceDestroyed += this.OnDeviceDestroyed;
        }

        /// <summary>
        /// Subscribe to the events of a newly registered routing device.
        /// </summary>
        /// <param name="routingDevice">The newly registered routing device.</param>
        private void AttachDeviceHandlers(RoutingDevice routingDevice)
        {
            // Handlers are attached per device so that channel, reopen and close notifications
            // reach the virtual hooks.
            PriroraAssert.Assert(routingDevice != null);
            routingDevice.HasValidChannelsChanged += this.OnHasValidChannelsChanged;
            routingDevice.Reopening += this.OnDeviceReopening;
            routingDevice.Closing += this.OnDeviceClosing;
        }

        /// <summary>
        /// Unsubscribe from the events of a newly deregistered routing device.
        /// </summary>
        /// <param name="routingDevice">The newly deregistered routing device.</param>
        private void DetachDeviceHandlers(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
            // Detaching uses the same method groups as attaching, so the delegates compare equal
            // and are removed; otherwise the destroyed device would keep this component alive.
            routingDevice.HasValidChannelsChanged -= this.OnHasValidChannelsChanged;
            routingDevice.Reopening -= this.OnDeviceReopening;
            routingDevice.Closing -= this.OnDeviceClosing;
        }

        /// <summary>
        /// Perform whatever actions are necessary when a routing device has been registered.
        /// </summary>
        /// <param name="routingDevice">The newly registered routing device.</param>
        protected virtual void HandleRoutingDeviceRegistered(RoutingDevice routingDevice)
        {
            // Overrides run before the device's own handlers are attached, so a device event fired
            // from inside an override is not seen.
            PriroraAssert.Assert(routingDevice != null);
        }

        /// <summary>
        /// Perform whatever actions are necessary when a routing device has been deregistered.
        /// </summary>
        /// <param name="routingDevice">The newly deregistered routing device.</param>
        protected virtual void HandleRoutingDeviceDeregistered(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
        }

        /// <summary>
        /// Perform whatever actions are necessary when a routing device is about to reopen its Dante device.
        /// </summary>
        /// <param name="routingDevice">The routing device that will reopen.</param>
        protected virtual void HandleDeviceReopening(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
        }

        /// <summary>
        /// Perform whatever actions are necessary when a routing device is about to close its Dante device.
        /// </summary>
        /// <param name="routingDevice">The routing device that will close.</param>
        protected virtual void HandleDeviceClosing(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
        }

        /// <summary>
        /// Perform whatever actions are necessary when a routing device's <see cref="RoutingDevice.HasValidChannels" /> property changes.
        /// </summary>
        /// <param name="routingDevice">The routing device.</param>
        protected virtual void HandleDeviceHasValidChannelsChanged(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
        }

        /// <summary>
        /// Handle device created by <see cref="Devices" />.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="args">Arguments including routing device.</param>
        private void OnDeviceCreated(object sender, RoutingDeviceEventArgs args)
        {
            var routingDevice = args.RoutingDevice;
            // Registration is handled first and attachment second, which mirrors the destroy path
            // where detaching comes before deregistration.
            this.HandleRoutingDeviceRegistered(routingDevice);
            this.AttachDeviceHandlers(routingDevice);
        }

        /// <summary>
        /// Handle device disposed by <see cref="Devices" />.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="args">Arguments including routing device.</param>
        private void OnDeviceDestroyed(object sender, RoutingDeviceEventArgs args)
        {
            var routingDevice = args.RoutingDevice;
            // Detaching first means no device event can reach a handler after deregistration has
            // begun.
            this.DetachDeviceHandlers(routingDevice);
            this.HandleRoutingDeviceDeregistered(routingDevice);
        }

        /// <summary>
        /// Handle <see cref="RoutingDevice.Reopening" />.
        /// </summary>
        /// <param name="sender">The routing device.</param>
        /// <param name="args">Not used.</param>
        private void OnDeviceReopening(object sender, EventArgs args)
        {
            // The cast assumes the sender is the routing device that raised the event; any other
            // sender throws InvalidCastException.
            this.HandleDeviceReopening((RoutingDevice) sender);
        }

        /// <summary>
        /// Handle <see cref="RoutingDevice.Closing" />.
        /// </summary>
        /// <param name="sender">The routing device.</param>
        /// <param name="args">Not used.</param>
        private void OnDeviceClosing(object sender, EventArgs args)
        {
            this.HandleDeviceClosing((RoutingDevice) sender);
        }

        /// <summary>
        /// Handle <see cref="RoutingDevice.HasValidChannelsChanged" />.
        /// </summary>
        /// <param name="sender">The routing device.</param>
        /// <param name="args">Not used.</param>
        private void OnHasValidChannelsChanged(object sender, EventArgs args)
        {
            this.HandleDeviceHasValidChannelsChanged((RoutingDevice) sender);
        }

        /// <summary>
        /// Perform post composition initialization.
        /// </summary>
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Subscribing waits until MEF has satisfied the imports, because Devices may not be
            // ready before composition.
            this.SubscribeToDevices();
        }
    }
}
