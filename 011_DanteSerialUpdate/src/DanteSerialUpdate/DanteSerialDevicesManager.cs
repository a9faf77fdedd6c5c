using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.Severity;
using PRIRORA.SerialUpdate;
using IProvidesConMonClient = PRIRORA.DanteSerialUpdate.IProvidesConMonClient;
using PortOpenResult = DanteSerialUpdate.DeviceStatus;

namespace DanteSerialUpdate
{
    /// <summary>
    /// Implements the SOC serial update <see cref="RemoteSerialDevicesManager"/> interface.  
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteSerialDevicesManager : RemoteSerialDevicesManager
    {
        /// <summary>
        /// Trace source.  
        /// </summary>
        private static readonly SeverityTraceSource trace;
        
        /// <summary>
        /// Comms driver factory.  
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private DanteCommsDriver.Factory commsDriverFactory;

        /// <summary>
        /// Device compatibility checker service provider.  
        /// </summary>
        [Import]
        private IChecksDeviceCompatibility compatibilityChecker;

        /// <summary>
        /// ConMon client used to communicate with devices.  
        /// </summary>
        private Client conMonClient;

        /// <summary>
        /// Whether this instance functions correctly as an SOC serial update manager.
        /// </summary>
        private bool isReady;

        static DanteSerialDevicesManager()
        {
            trace = new SeverityTraceSource("DanteSerialUpdate.DanteSerialDevicesManager");
            // Only warnings and more severe events are traced by default, so the Information
            // events below are hidden unless the level is raised.
            trace.Switch.Level = SourceLevels.Warning;
        }

        /// <summary>
        /// Constructs a new <see cref="DanteSerialDevicesManager"/> instance.  
        /// </summary>
        /// <param name="conMonClientProvider">Supplies the Client object that this IRemoteSerialDevicesManager implementation uses to connect to Dante devices.</param>
        [ImportingConstructor]
        private DanteSerialDevicesManager(
                IProvidesConMonClient conMonClientProvider
            )
            : base(new SerialPortsStore())
        {
            // The manager stays not ready, with no client, until the provider raises ClientChanged
            // for the first time.
            conMonClientProvider.ClientChanged += this.OnConMonClientChanged;
        }

        public bool IsReady
        {
            get { return this.isReady; }
            private set
            {
                // IsReadyChanged fires only on a real change, not on every set.
                if (this.isReady == value)
                {
                    return;
                }

                this.isReady = value;
                this.OnIsReadyChanged();
            }
        }
        public event EventHandler IsReadyChanged;
        private void OnIsReadyChanged() { this.IsReadyChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// Gets or opens (if doesn't exist or not running) an serial port to a given remote serial device.  
        /// </summary>
        /// <param name="remoteDevice">Device with which to communicate.  </param>
        /// <param name="openIfNotOpen">Whether to open a port to the remote device, if one has yet to be opened, or is not open.  </param>
        /// <returns>The serial port to communicate with the device, or null, if no such port exists and <paramref name="openIfNotOpen"/> is false.  </returns>
        public SerialPort GetOrOpenPort(DanteFacade.Browsing.Device remoteDevice, bool openIfNotOpen = true)
        {
            // Ports are keyed by device name, the same key the driver factory and blacklist use.
            var port =  SerialPortsStore.Ports.GetPortByRemoteDeviceId(remoteDevice.Name);
            if (null == port && openIfNotOpen)
            {
                // The open result is discarded here; on failure the caller only sees a null port.
                this.OpenPortToDevice(remoteDevice, out port);
            }
            return port;
        }

        private void AddToBlacklist(Device device)
        {
            lock (this.blacklist)
            {
                // Nothing in this class adds to the blacklist; once a name is added it stays
                // blocked for the life of the process.
                this.blacklist.Add(device.Name);
            }
        }
        private bool IsBlacklisted(Device device)
        {
            lock (this.blacklist)
            {
                return this.blacklist.Contains(device.Name);
            }
        }

        private readonly HashSet<string /* identities of devices which are known to be incompatible */> blacklist = new HashSet<string>();

        /// <summary>
        /// Open a port to a given device, creating a new programmer, and adding it to the serial ports collection.  
        /// </summary>
        /// <param name="device"><see cref="DanteFacade.Browsing.Device"/> to communicate with.  </param>
        /// <param name="port">Port corresponding to the device, or null if error occurred.  Ignored if device is blacklisted.  </param>
        /// <returns>Result of port opening.  </returns>
        private PortOpenResult OpenPortToDevice(Device device, out SerialPort port)
        {
            port = null;

            // first, we check if this is a known incompatible device; if so, we don't try to communicate with it
            if (this.IsBlacklisted(device))
            {
                // incompatible devices are kept blacklisted for the lifetime of the software.
                trace.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice failed: {0} has previously been blacklisted.", device.Name);
                return PortOpenResult.DeviceIsBlacklisted;
            }

            // next, create a DeviceProxy, and a serial port for it
            if (this.conMonClient == null)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: ConMon client is not ready.");
                return PortOpenResult.NoConMonClient;
            }
            DanteCommsDriver commsDriver = this.commsDriverFactory.BuildCommsDriver(this.conMonClient, device);
            if (commsDriver == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build comms driver for {0}.", device.Name);
                return PortOpenResult.NoDeviceCommsDriver;
            }

            // construct proxy
            var proxy = DanteDeviceProxy.Build(device, commsDriver, out var errorMessage);
            if (proxy == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build Dante device proxy for {0}: {1}.", device.Name, errorMessage);
                return PortOpenResult.NoDeviceProxy;
            }
            // A built proxy may still lack a device: SerialPropertiesRead tells an invalid reply
            // apart from no reply within the timeout.
            if (!proxy.HasDevice)
            {
                if (proxy.SerialPropertiesRead)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: {0} reported invalid properties (within timeout), so proxy failed to connect.", device.Name);
                    // DO NOT use this.AddToBlacklist(device) here because it is pingable, and responded to the serial port scanning, 
                    // but the device couldn't be opened - that needs human intervention, and re-scanning, and blacklisting will just delay things
                    return PortOpenResult.DeviceProxyFailedToConnect;
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: proxy timed-out connecting to {0}.", device.Name);
                    return PortOpenResult.DeviceProxyTimedOut;
                }
            }

            trace.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice constructed new proxy: {0}.", proxy.DeviceSummary);

            // The port is added to the store only after full success, so later lookups will not
            // find half-opened devices.
            port = new SerialPort(proxy);
            this.SerialPortsStore.AddPort(port);
            trace.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice opened new serial port with new proxy for {0}.", device.Name);
            return PortOpenResult.DeviceOk;
        }

        /// <summary>
        /// Checks a given device for compatibility.  
        /// </summary>
        /// <param name="device">Device to check for compatibility.  </param>
        /// <returns>Whether the device is compatible and result.SerialPort is usable with that device, or not.  </returns>
        public Result CheckCompatibility(Device device)
        {
            // if there's already a port, it is compatible
            var port = this.SerialPortsStore.Ports.GetPortByRemoteDeviceId(device.Name);
            // An existing port short-circuits the check, so it skips the compatibility checker and
            // its 1500 ms timeout.
            if (null != port)
            {
                return new Result(port, PortOpenResult.DeviceOk);
            }

            // ask the serial device proxy if this device is compatible or not, rather than duplicating code
            var cr = this.compatibilityChecker.CheckDeviceCompatibility(device, 1500);
            if (cr == CompatibilityResult.Compatible)
            {
                // create a new serial port
                var result = this.OpenPortToDevice(device, out var newPort);
                // The open can still fail after a compatible check; newPort is then null and
                // result carries the reason.
                return new Result(newPort, result);
            }
            else
            {
                return new Result(null, DanteSerialDevicesManager.ToPortOpenResult(cr));
            }
        }

        /// <summary>
        /// Converts a <see cref="CompatibilityResult"/> to an equivalent <see cref="PortOpenResult"/>.  
        /// </summary>
        /// <param name="result">The <see cref="CompatibilityResult"/> to convert.</param>
        /// <returns>A <see cref="PortOpenResult"/> equivalent.  </returns>
        private static PortOpenResult ToPortOpenResult(CompatibilityResult result)
        {
            switch (result)
            {
                case CompatibilityResult.Unsupported:
                    return PortOpenResult.UnsupportedDevice;
                case CompatibilityResult.InvalidDeviceCommsContract:
                    return PortOpenResult.InvalidDeviceCommsContract;
                case CompatibilityResult.InvalidDeviceComponent:
                    return PortOpenResult.InvalidDeviceComponent;
            }
            // Any other result, including Compatible, maps to Unknown.
            return PortOpenResult.UnknownError;
        }

        private void SetConMonClient(Client conMonClient)
        {
            this.conMonClient = conMonClient;
            // A null client marks the manager not ready, and OpenPortToDevice then returns
            // NetworkUnavailable.
            this.IsReady = null != this.conMonClient;
        }
        /// <summary>
        /// The sender must be the IProvidesConMonClient; any other sender throws on the cast.
        /// </summary>
        private void OnConMonClientChanged(object sender, EventArgs e) { this.SetConMonClient(((IProvidesConMonClient) sender).ConMonClient); }

        /// <summary>
        /// Result of a compatibility check: the serial port to the device (if any), and the outcome of opening it.  
        /// </summary>
        public class Result
        {
            public Result(SerialPort serialPort, PortOpenResult portOpenResult)
            {
                this.serialPort = serialPort;
                this.portOpenResult = portOpenResult;
            }
            public SerialPort SerialPort { get => serialPort; }
            public PortOpenResult PortOpenResult { get => portOpenResult; }

            private readonly SerialPort serialPort;
            private readonly PortOpenResult portOpenResult;
        }
    }
}
