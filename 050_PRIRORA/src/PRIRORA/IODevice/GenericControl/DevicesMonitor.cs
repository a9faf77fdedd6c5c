using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Monitors the devices of a device host as they are integrated and removed.
    /// A DeviceController object is prepared for each hosting index.
    /// </summary>
    public class DevicesMonitor
    {
        private readonly Dictionary<int, DeviceController> controllers = 
            new Dictionary<int, DeviceController>();

        private readonly AssignerRegularity regularity;

        public DevicesMonitor(IHostsDevices devicesHost,
            AssignerRegularity deviceRegularity)
        {
            PriroraAssert.Assert(devicesHost != null);
            PriroraAssert.Assert(deviceRegularity != AssignerRegularity.NotSet);

            regularity = deviceRegularity;
            
            CreateHostFunctions(devicesHost);

            // Hook up a device controller for each device
            DeviceCollection devices = devicesHost.HostedDevices;
            // Subscribes before walking the current devices, so a device integrated during
            // construction is not lost; ConnectDevice tolerates the same device arriving twice.
            devices.HostedDeviceIntegrated += OnDeviceIntegrated;
            devices.RemovedDevice += OnDeviceRemoved;
            foreach (DeviceDriverBase device in devices)
            {
                ConnectDevice(device);
            }
        }

        private static readonly SeverityTraceSource tracer =
            new SeverityTraceSource("DevicesMonitor");

        /// <summary>
        /// Gets the set of hosting indices that have a device controller.
        /// </summary>
        public HashSet<int> ControlledIndices
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while devices
                // come and go.
                lock (controllers)
                {
                    return new HashSet<int>(controllers.Keys);
                }
            }
        }

        /// <summary>
        /// Gets the controller of the device managed on the given index into the host's device collection.
        /// </summary>
        /// <param name="hostingIndex"> Logical index on the host device to extract a device driver management
        /// component for. </param>
        /// <returns> The controller of the device on the given index. </returns>
        public DeviceController GetDeviceControllerForHostingIndex(int hostingIndex)
        {
            // Returns null when no device has ever been connected at the index.
            DeviceController result = null;
            lock (controllers)
            {
                if (controllers.ContainsKey(hostingIndex))
                {
                    result = controllers[hostingIndex];
                }
            }

            return result;
        }

        /// <summary>
        /// Creates device class support functions that are necessary for the platform to connect to the device host.
        /// </summary>
        private static void CreateHostFunctions(IHostsDevices devicesHost)
        {
            PriroraAssert.Assert(devicesHost != null);

            // These functions are not stored here; they keep themselves alive through their event
            // subscriptions to the host.
            new SupportedDeviceClassificationsAssignerFunction(AssignerRegularity.PerAssigner, 0, 0, devicesHost);

            new DeviceFirmwareAssignerFunction(AssignerRegularity.PerAssigner, 0, 0, devicesHost.HostedDevices);
        }

        private void ConnectDevice(DeviceDriverBase deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
            ushort hostingIndex = deviceDriver.IndexOnHost;

            lock (controllers)
            {
                DeviceController controller;
                // The first device at an index creates its controller, and later devices at that
                // index reuse it.
                if (!controllers.TryGetValue(hostingIndex, out controller))
                {
                    controller = CreateController(hostingIndex);
                }
                controller.Device = deviceDriver;
                controllers[hostingIndex] = controller;
            }

            // Called outside the lock, so overrides can run slow code without blocking lookups.
            HandleControllerConnected(deviceDriver);
        }

        private void DisconnectDevice(DeviceDriverBase deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
            ushort hostingIndex = deviceDriver.IndexOnHost;

            lock (controllers)
            {
                DeviceController controller;
                if (!controllers.TryGetValue(hostingIndex, out controller))
                {
                    tracer.TraceEvent(TraceEventType.Error, 0,
                        "Attempted to disconnect unknown device {0}", deviceDriver);
                    return;
                }

                // Only the device is cleared; the controller stays in the map and the index still
                // counts as controlled.
                controller.Device = null;
            }

            HandleControllerDisconnected(deviceDriver);
        }

        private DeviceController CreateController(ushort hostingIndex)
        {
            return new DeviceController(regularity, hostingIndex);
        }

        #region Extension Points

        /// <summary>
        /// Overrides receive the driver after its controller has been updated.
        /// </summary>
        protected virtual void HandleControllerConnected(DeviceDriverBase deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
        }

        protected virtual void HandleControllerDisconnected(DeviceDriverBase deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);
        }

        #endregion

        private void OnDeviceIntegrated(object sender, DeviceEventArgs deviceEventArgs)
        {
            tracer.TraceEvent(TraceEventType.Information, 0, 
                string.Format("{0} integrated", deviceEventArgs.DeviceDriver.Classification));
            ConnectDevice(deviceEventArgs.DeviceDriver);
        }

        private void OnDeviceRemoved(object sender, DeviceEventArgs deviceEventArgs)
        {
            tracer.TraceEvent(TraceEventType.Information, 0, 
                string.Format("{0} removed", deviceEventArgs.DeviceDriver.Classification));
            DisconnectDevice(deviceEventArgs.DeviceDriver);
        }
    }
}
