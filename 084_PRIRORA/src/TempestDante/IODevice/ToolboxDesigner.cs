/*
 * Links Dante device drivers to routing devices by name, working from both sides. When a driver is
 * integrated, the registry is searched for a routing device whose provisional name equals the
 * driver's name. When a routing device is registered, it is given to every hosted driver with that
 * name. When a routing device is deregistered, every driver that still refers to it is cleared.
 * Exported as a shared DeviceComponentBuilder.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace TempestDante.IODevice
{
    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ToolboxDesigner : DeviceComponentBuilder
    {
        static readonly SeverityTraceSource s_traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Routing.RoutingDeviceAssigner", SourceLevels.Information);

        /// <summary>
        /// Registry events are handled from construction on. A routing device registered earlier is
        /// found only when a driver is later integrated and looked up by name.
        /// </summary>
        public ToolboxDesigner()
        {
            RoutingDeviceRegistry.Instance.RegisteredDevice += RoutingDeviceRegistryOnRegisteredDevice;
            RoutingDeviceRegistry.Instance.DeregisteredDevice += RoutingDeviceRegistryOnDeregisteredDevice;
        }

        void AssignRoutingDeviceToDriver(DanteDeviceDriver danteDeviceDriver)
        {
            // A miss is only logged at Verbose level and leaves the driver's routing device
            // unchanged.
            var provisionalDevice = RoutingDeviceRegistry.Instance.GetDeviceByProvisionalName(danteDeviceDriver.Name);
            if (provisionalDevice == null)
            {
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Found no routing device to assign {0} to.", danteDeviceDriver);
                return;
            }
            danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice = provisionalDevice;
            s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Assigned existing Dante routing device [{0}] to new driver [{1}].",
                provisionalDevice, danteDeviceDriver);
        }

        void AssignDriversToRoutingDevice(RoutingDevice routingDevice)
        {
            var provisionalName = routingDevice.Names.ProvisionalName;
            // Several hosted drivers can share a name. If two drivers both match the provisional
            // name, both receive the same routing device.
            var devices = FindDriversByName(provisionalName);
            if (devices.Length == 0)
            {
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Found no existing drivers to assign {0} to.", provisionalName);
                return;
            }
            foreach (var device in devices)
            {
                device.DanteRoutingDeviceHost.RoutingDevice = routingDevice;
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Assigned new Dante routing device [{0}] to existing driver [{1}].",
                    routingDevice, device);
            }
        }

        void UnassignRoutingDevice(RoutingDevice routingDevice)
        {
            // The query is lazy, so HostedDevices is read while this loop runs. Clearing
            // RoutingDevice does not change which devices are hosted.
            foreach (var device in FindDriversByRoutingDevice(routingDevice))
            {
                device.DanteRoutingDeviceHost.RoutingDevice = null;
            }
        }

        DanteDeviceDriver[] FindDriversByName(string name)
        {
            // Matching uses string ==, which is ordinal and case-sensitive. ToArray takes a
            // snapshot of the hosted devices at call time.
            var nameMatcher = new NameMatcher();
            nameMatcher.name = name;
            return DevicesHost.Instance.HostedDevices
                .OfType<DanteDeviceDriver>()
                .Where(nameMatcher.Matches).ToArray();
        }

        IEnumerable<DanteDeviceDriver> FindDriversByRoutingDevice(RoutingDevice target)
        {
            var routingDeviceMatcher = new RoutingDeviceMatcher();
            routingDeviceMatcher.target = target;
            return DevicesHost.Instance.HostedDevices
                .OfType<DanteDeviceDriver>()
                .Where(routingDeviceMatcher.Matches);
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // Base integration handling runs before the routing device is assigned.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            AssignRoutingDeviceToDriver(danteDeviceDriver);
        }

        void RoutingDeviceRegistryOnRegisteredDevice(object sender, RoutingDeviceEventArgs e)
        {
            AssignDriversToRoutingDevice(e.RoutingDevice);
        }

        void RoutingDeviceRegistryOnDeregisteredDevice(object sender, RoutingDeviceEventArgs e)
        {
            UnassignRoutingDevice(e.RoutingDevice);
        }

        /// <summary>
        /// Holds the name in a field so the instance method can serve directly as the Where
        /// predicate.
        /// </summary>
        private sealed class NameMatcher
        {
            public string name;

            internal bool Matches(DanteDeviceDriver driver)
            {
                return driver.Name == this.name;
            }
        }

        private sealed class RoutingDeviceMatcher
        {
            public RoutingDevice target;

            internal bool Matches(DanteDeviceDriver danteDevice)
            {
                return danteDevice.DanteRoutingDeviceHost.RoutingDevice == this.target;
            }
        }
    }
}
