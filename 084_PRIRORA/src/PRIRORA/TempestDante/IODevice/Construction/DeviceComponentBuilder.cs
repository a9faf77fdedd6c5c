/*
 * Base class for MEF parts that react to the life of hosted Dante devices. When composition
 * satisfies its imports, it subscribes to the hosted device collection. Each added device then
 * gets handlers for integration, renaming and readiness for audio routing, and the private
 * handlers forward to protected virtual hooks that subclasses override. Integration and routing
 * readiness call their hooks at most once per device because those handlers unsubscribe
 * themselves, while renaming keeps firing until the device is removed.
 */
using System.ComponentModel.Composition;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public abstract class DeviceComponentBuilder : IPartImportsSatisfiedNotification
    {
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Only devices added after these subscriptions reach HandleDeviceAdded; devices
            // already in the collection are not replayed.
            DeviceCollection devices = DanteDevicesHost.Instance.HostedDevices;
            devices.AddedDevice += HandleDeviceAdded;
            devices.RemovedDevice += HandleDeviceRemoved;
            HandleImportsSatisfied();
        }

        private void HandleDeviceAdded(object sender, DeviceEventArgs e)
        {
            // The cast assumes every hosted driver is a DanteDeviceDriver, and any other type
            // throws InvalidCastException here.
            var deviceDriver = (DanteDeviceDriver)e.DeviceDriver;
            deviceDriver.IntegratedIntoEnvironment += HandleDeviceIntegrated;
            deviceDriver.NameChanged += HandleDeviceNameChanged;
            deviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting += HandleDeviceReadyForAudioRouting;
            HandleDeviceAdded(deviceDriver);
        }

        private void HandleDeviceRemoved(object sender, DeviceEventArgs e)
        {
            var deviceDriver = (DanteDeviceDriver)e.DeviceDriver;
            deviceDriver.IntegratedIntoEnvironment -= HandleDeviceIntegrated;
            deviceDriver.NameChanged -= HandleDeviceNameChanged;
            deviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting -= HandleDeviceReadyForAudioRouting;
            HandleDeviceRemoved(deviceDriver);
        }

        private void HandleDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            var deviceDriver = (DanteDeviceDriver)sender;
            // Unsubscribing before the hook means a later IntegratedIntoEnvironment from the same
            // driver does not call the hook again.
            deviceDriver.IntegratedIntoEnvironment -= HandleDeviceIntegrated;
            HandleDeviceIntegrated(deviceDriver);
        }

        private void HandleDeviceNameChanged(object sender, System.EventArgs e)
        {
            HandleDeviceNameChanged((DanteDeviceDriver) sender);
        }

        private void HandleDeviceReadyForAudioRouting(object sender, System.EventArgs e)
        {
            // The sender is the routing host, not the driver, so the driver is reached through it.
            var deviceDriver = ((Routing.DanteRoutingDeviceHost)sender).DeviceDriver;
            deviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting -= HandleDeviceReadyForAudioRouting;
            HandleDeviceReadyForAudioRouting(deviceDriver);
        }

        protected virtual void HandleImportsSatisfied() { }
        protected virtual void HandleDeviceAdded(DanteDeviceDriver danteDeviceDriver) { }
        protected virtual void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver) { }
        protected virtual void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver) { }
        protected virtual void HandleDeviceReadyForAudioRouting(DanteDeviceDriver deviceDriver) { }
        protected virtual void HandleDeviceRemoved(DanteDeviceDriver danteDeviceDriver) { }

        [Export(typeof(IServerBootstrapComponent))]
        [PartCreationPolicy(CreationPolicy.Shared)]
        private sealed class Bootstrapper : InitComponentImporter<DeviceComponentBuilder>, IServerBootstrapComponent
        {
            [ImportingConstructor]
            private Bootstrapper()
            {
                TraceConstruction();
            }

            public void TraceConstruction()
            {
                this.TraceConstructionExtension();
            }
        }
    }
}
