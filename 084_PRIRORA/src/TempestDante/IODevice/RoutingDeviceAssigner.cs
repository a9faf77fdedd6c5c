using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using Device = PRIRORA.DanteDotNet.Routing.RoutingDevice;
using Devices = PRIRORA.DanteDotNet.Routing.Devices;

namespace TempestDante.IODevice
{
    /// <inheritdoc />
    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RoutingDeviceAssigner : DeviceComponentBuilder
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public RoutingDeviceAssigner()
        {
            // The part is shared, so there is one subscription to the routing device collection
            // for the whole container.
            Devices.DeviceCreated += this.Devices_DeviceCreated;
            Devices.DeviceDestroyed += this.Devices_DeviceDestroyed;
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
            "TempestDante.IODevice.Routing.RoutingDeviceAssigner",
            System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Tries to find an existing Dante Routing Device to assign to the device driver,
        /// still waiting for a Dante routing device object.
        /// </summary>
        /// <remarks>
        /// Notifications are given like this:
        /// 
        ///  DANTE STARTUP LEADING TO THIS
        /// 
        /// DANTE Device into Facade -> INTEGRATED EVENT
        /// Device Information into Device Information Collection -> RoutingDevice EVENT
        /// </remarks>
        private void TryAssignExistingRoutingDeviceToNewDeviceDriver(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            // Drivers and routing devices are paired by name: the driver's Name must equal the
            // device's provisional name exactly. When several routing devices share that name, the
            // first one is used.
            var routingDevice = Device.GetAllRoutingDevices().FirstOrDefault(d => d.Names.ProvisionalName == danteDeviceDriver.Name);
            if (routingDevice == null)
            {
                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    $"TryAssignExistingRoutingDeviceToNewDeviceDriver: Found no routing device to assign {danteDeviceDriver} to.");
                return;
            }

            // Assigning through the host subscribes to the device and starts channel setup at
            // once.
            danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice = routingDevice;
            TraceSource.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                0,
                $"TryAssignExistingRoutingDeviceToNewDeviceDriver: Assigned existing Dante routing device [{routingDevice}] to new driver [{danteDeviceDriver}].");
        }

        /// <summary>
        /// Try to find existing Device Driver, still waiting for a Routing Device object, to be assigned a Dante Routing Device.
        /// </summary>
        private void AssignDeviceDrivers(Device device)
        {
            PriroraAssert.Assert(device != null);
            var routingDeviceName = device.Names.ProvisionalName;
            // Several drivers may share one name, and each of them gets the same routing device.
            var devices = this.GetDeviceDrivers(routingDeviceName);
            if (devices.Length == 0)
            {
                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    $"TryAssignNewRoutingDeviceToExistingDeviceDrivers: Found no existing drivers to assign {routingDeviceName} to.");
                return;
            }

            foreach (var ddd in devices)
            {
                ddd.DanteRoutingDeviceHost.RoutingDevice = device;
                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    $"TryAssignNewRoutingDeviceToExistingDeviceDrivers: Assigned new Dante routing device [{device}] to existing driver [{ddd}].");
            }
        }

        /// <summary>
        /// When a routing device is removed we need to remove it from any driver it is assigned to.
        /// </summary>
        private void DeassignDeviceDrivers(Device device)
        {
            PriroraAssert.Assert(device != null);
            // Matched by reference rather than by name, so a driver whose device was renamed is
            // still detached.
            foreach (var ddd in this.GetDeviceDrivers(device))
            {
                // Clearing the device tears down that driver's channel assignments before the loop
                // moves on.
                ddd.DanteRoutingDeviceHost.RoutingDevice = null;
                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    $"DeassignRoutingDeviceFromDeviceDrivers: Deassigned Dante routing device [{device}] from driver [{ddd}].");
            }
        }

        private DanteDeviceDriver[] GetDeviceDrivers(string routingDeviceName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(routingDeviceName), "!string.IsNullOrEmpty(routingDeviceName)");
            var deviceDrivers = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>().Where(ddd => ddd.Name == routingDeviceName).ToArray();
            PriroraAssert.Assert(deviceDrivers != null, "deviceDrivers != null");
            return deviceDrivers;
        }

        private IEnumerable<DanteDeviceDriver> GetDeviceDrivers(Device device)
        {
            PriroraAssert.Assert(device != null, "routingDevice != null");
            // Evaluated lazily, so the host list is read while the loop runs.
            var deviceDrivers = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>().Where(ddd => ddd.DanteRoutingDeviceHost.RoutingDevice == device);
            PriroraAssert.Assert(deviceDrivers != null, "deviceDrivers != null");
            return deviceDrivers;
        }

        /// <summary>
        /// Attaching links between the DanteDevices and Device information. This will happen at startup.
        /// </summary>
        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceIntegrated(danteDeviceDriver);
            this.TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
        }

        /// <summary>
        /// Tries to assign a routing device to a renamed driver that has none yet.
        /// </summary>
        protected override void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceNameChanged(danteDeviceDriver);
            // Only drivers with no routing device are reassigned on rename; an attached device is
            // kept even if the names no longer match.
            if (danteDeviceDriver?.DanteRoutingDeviceHost != null && danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice == null)
            {
                this.TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
            }
        }

        private void Devices_DeviceCreated(object sender, RoutingDeviceEventArgs e)
        {
            this.AssignDeviceDrivers(e.RoutingDevice);
        }

        private void Devices_DeviceDestroyed(object sender, RoutingDeviceEventArgs e)
        {
            this.DeassignDeviceDrivers(e.RoutingDevice);
        }
    }
}
