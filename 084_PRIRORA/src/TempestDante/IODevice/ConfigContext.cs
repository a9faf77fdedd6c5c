/*
 * Keeps Dante device drivers paired with routing devices by name, where a driver's Name must equal
 * a routing device's provisional name. Pairing is driven from both sides: when a driver is
 * integrated or renamed, an already known routing device is looked up for it, and when the routing
 * device collection raises created or destroyed events, the device is assigned to every driver
 * with that name or cleared from drivers that hold it. The pairing lives on each driver's routing
 * device host, and every step writes a verbose trace. As a shared MEF part, one instance holds
 * these subscriptions.
 */
namespace TempestDante.IODevice
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.DanteDotNet.Routing;

    using PRIRORA.Severity;

    using PRIRORA.TempestDante.IODevice;
    using PRIRORA.TempestDante.IODevice.Construction;

    using PRIRORA.UtilsLib;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    internal sealed class ConfigContext : DeviceComponentBuilder
    {
        public ConfigContext()
        {
            // Subscribing here covers routing devices created from now on; devices that already
            // exist are matched only when a driver is integrated or renamed.
            Devices.DeviceCreated += HandleRoutingDeviceCreated;
            Devices.DeviceDestroyed += HandleRoutingDeviceDestroyed;
        }

        /// <summary>
        /// At Information level the Verbose events written below are filtered out unless the level
        /// is raised.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("TempestDante.IODevice.Routing.RoutingDeviceAssigner", SourceLevels.Information);

        private void TryAssignExistingRoutingDeviceToNewDeviceDriver(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            // Only the first routing device with a matching provisional name is taken, and any
            // others are ignored. With no match the driver stays unassigned until a matching
            // routing device is created.
            var routingDevice = RoutingDevice.GetAllRoutingDevices().FirstOrDefault(rd => rd.Names.ProvisionalName == deviceDriver.Name);

            if (routingDevice == null)
            {
                TraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "TryAssignExistingRoutingDeviceToNewDeviceDriver: Found no routing device to assign {0} to.",
                    deviceDriver);

                return;
            }

            deviceDriver.DanteRoutingDeviceHost.RoutingDevice = routingDevice;

            TraceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "TryAssignExistingRoutingDeviceToNewDeviceDriver: Assigned existing Dante routing device [{0}] to new driver [{1}].",
                routingDevice,
                deviceDriver);
        }

        /// <summary>
        /// Unlike the driver-side lookup, every driver with the matching name receives the same
        /// routing device, so two drivers named "A" both point to a new device whose provisional
        /// name is "A".
        /// </summary>
        private void TryAssignNewRoutingDeviceToExistingDeviceDrivers(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);

            // GetDeviceDriversNamed asserts that this name is non-empty, so a routing device with
            // an empty provisional name trips that assertion.
            string deviceDriverName = routingDevice.Names.ProvisionalName;

            var deviceDrivers = GetDeviceDriversNamed(deviceDriverName);

            if (deviceDrivers.Length == 0)
            {
                TraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "TryAssignNewRoutingDeviceToExistingDeviceDrivers: Found no existing drivers to assign {0} to.",
                    deviceDriverName);

                return;
            }

            foreach (var driver in deviceDrivers)
            {
                driver.DanteRoutingDeviceHost.RoutingDevice = routingDevice;

                TraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "TryAssignNewRoutingDeviceToExistingDeviceDrivers: Assigned new Dante routing device [{0}] to existing driver [{1}].",
                    routingDevice,
                    driver);
            }
        }

        /// <summary>
        /// Drivers are found through the routing device they currently hold, not by name, so a
        /// driver renamed after assignment is still cleared.
        /// </summary>
        private void DeassignRoutingDeviceFromDeviceDrivers(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);

            foreach (var driver in GetDeviceDriversAssignedTo(routingDevice))
            {
                driver.DanteRoutingDeviceHost.RoutingDevice = null;

                TraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "DeassignRoutingDeviceFromDeviceDrivers: Deassigned Dante routing device [{0}] from driver [{1}].",
                    routingDevice,
                    driver);
            }
        }

        private DanteDeviceDriver[] GetDeviceDriversNamed(string routingDeviceName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(routingDeviceName), "!string.IsNullOrEmpty(routingDeviceName)");

            var deviceDrivers =
                DevicesHost.Instance.HostedDevices
                .OfType<DanteDeviceDriver>()
                .Where(driver => driver.Name == routingDeviceName)
                .ToArray();

            PriroraAssert.Assert(deviceDrivers != null, "deviceDrivers != null");

            return deviceDrivers;
        }

        private IEnumerable<DanteDeviceDriver> GetDeviceDriversAssignedTo(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null, "routingDevice != null");

            // The query is returned unmaterialised and reads HostedDevices when the caller
            // enumerates it; the caller's loop changes each driver's routing device, not the
            // collection itself.
            IEnumerable<DanteDeviceDriver> deviceDrivers =
                DevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .Where(driver => driver.DanteRoutingDeviceHost.RoutingDevice == routingDevice);

            PriroraAssert.Assert(deviceDrivers != null, "deviceDrivers != null");

            return deviceDrivers;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // Base handling runs first, then the driver is matched against routing devices that
            // already exist.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
        }

        protected override void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceNameChanged(danteDeviceDriver);

            // Only a driver that has a host but no routing device is retried after a rename, so a
            // driver already assigned keeps its device even if its new name no longer matches.
            if (danteDeviceDriver?.DanteRoutingDeviceHost != null && danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice == null)
            {
                TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
            }
        }

        private void HandleRoutingDeviceCreated(object sender, RoutingDeviceEventArgs e) => TryAssignNewRoutingDeviceToExistingDeviceDrivers(e.RoutingDevice);

        private void HandleRoutingDeviceDestroyed(object sender, RoutingDeviceEventArgs e) => DeassignRoutingDeviceFromDeviceDrivers(e.RoutingDevice);
    }
}
