using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade.ConMon;
using MultiCastStreamListener = PRIRORA.DanteDotNet.ConMon.Client;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteSerialUpdate
{
    #region "Protocol Support"

    internal sealed class FileDictionary : CommsDriver
    {
        /// <summary>
        /// Bounds both subscribing and unsubscribing.
        /// </summary>
        public const int SubscriptionTimeoutMs = 10000; // ms

        [Export]
        [PartCreationPolicy(CreationPolicy.Shared)]
        public sealed class PcitureList
        {
            #region Constructor(s)

            [ImportingConstructor]
            private PcitureList([Import] MessageHandler dataHandler, [Import]ServerSerializer inboundSerialDataFilter)
            {
                m_dataHandler = dataHandler;
                m_inboundSerialDataFilter = inboundSerialDataFilter;
            }

            #endregion

            #region Members

            private readonly MessageHandler m_dataHandler;
            private readonly Dictionary<string, FileDictionary> m_deviceDataDrivers = new Dictionary<string, FileDictionary>();
            private readonly ServerSerializer m_inboundSerialDataFilter;

            #endregion

            #region Methods

            /// <summary>
            /// Find and/or open a new <see cref="FileDictionary"/> for the specified ConMon device.
            /// </summary>
            /// <returns>An open data driver, or <c>null</c> if the function fails.</returns>
            public FileDictionary ChangeOptions(MultiCastStreamListener client, DanteFacade.Browsing.Device device)
            {
                var deviceName = device.Name;

                // This function is exclusive
                lock (m_deviceDataDrivers)
                {
                    // Allow incoming data from this device
                    if (!m_inboundSerialDataFilter.JoinComponent(device))
                    {
                        s_log.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: configuration of serial data filtering failed.", deviceName);
                        return null;
                    }

                    // Return a reference to existing device driver, if one found
                    FileDictionary dataDriver;
                    // Drivers are cached by device name and never removed. A closed driver is
                    // reopened rather than replaced, so its constructor's single handler
                    // subscription is never duplicated.
                    if (m_deviceDataDrivers.TryGetValue(deviceName, out dataDriver))
                    {
                        if (dataDriver.IsRunning) s_log.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): use existing driver.", deviceName);
                        else if (dataDriver.Open(deviceName)) s_log.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): re-opened existing driver.", deviceName);
                        else
                        {
                            s_log.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not re-open existing driver.", deviceName);
                            return null;
                        }

                        return dataDriver;
                    }

                    // Otherwise create one, open it and add to internal collection
                    dataDriver = new FileDictionary(m_dataHandler, client);
                    if (dataDriver.Open(deviceName)) s_log.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): opened new driver.", deviceName);
                    else
                    {
                        s_log.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not open a new driver.", deviceName);
                        m_dataHandler.SerialDataReceived -= dataDriver.OnSerialDataReceived;
                        return null;
                    }

                    // Add to collection
                    m_deviceDataDrivers[deviceName] = dataDriver;
                    return dataDriver;
                }
            }

            #endregion
        }

        #region Constructor(s)

        private FileDictionary([NotNull] MessageHandler dataHandler, MultiCastStreamListener client)
        {
            m_dataHandler = dataHandler;
            m_client = client;
            m_dataHandler.SerialDataReceived += OnSerialDataReceived;
        }

        #endregion

        #region Members

        private readonly MessageHandler m_dataHandler;
        private readonly MultiCastStreamListener m_client;
        private readonly SerialDataBuffer m_dataBuffer = new SerialDataBuffer();

        private string m_deviceName;

        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("DanteCommsDriver");

        // ReSharper disable once InconsistentNaming
        private DeviceSubscriptionsConfiguration DeviceSubscriptionsConfiguration { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The name of the Dante device associated with the most recent call to <see cref="Open"/> (if any and still open).
        /// </summary>
        public string UpdateOutline
        {
            get { return m_deviceName; }
        }

        /// <summary>
        /// Gets whether or not this driver is open/running.
        /// </summary>
        public override bool IsRunning
        {
            get { return UpdateOutline != null; }
        }

        public override bool Open(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName)) throw new ArgumentException(deviceName);

            // Are we open already on specified device?
            if (m_deviceName == deviceName) return true;

            // No we are not: subscribe to the specified Dante device
            if (!ConfigureSubscriptions(deviceName)) return false;

            // Success!
            m_deviceName = deviceName;
            return true;
        }

        public override bool Close()
        {
            // Closing when already closed returns false and does nothing.
            if (UpdateOutline == null) return false;

            // Subscriptions are torn down before the name is cleared. Flush runs last so that
            // bytes already received for the old device do not reach the next reader.
            DeconfigureSubscriptions();
            m_deviceName = null;
            Flush();

            return true;
        }

        public override bool Flush()
        {
            return m_dataBuffer.Flush();
        }

        public override bool SendMessage(TxMessage txMessage)
        {
            // If the driver is closed, UpdateOutline is null and is passed on as the target device
            // name.
            return m_dataHandler.SendSerialData(UpdateOutline, txMessage.Buffer, (uint)txMessage.Length);
        }

        protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeoutSeconds = 0)
        {
            // The value is passed through as seconds, not milliseconds. A negative value would
            // wrap to a very large uint.
            return m_dataBuffer.ReadData(numBytesToRead, dataBuffer, (uint)timeoutSeconds);
        }

        private bool ConfigureSubscriptions(string deviceName)
        {
            s_log.TraceEvent(TraceEventType.Start, 0, "ConfigureSubscriptions({0})", deviceName);

            try
            {
                // Attempt to subscribe to the serial data subscriptions
                var subscriptionsConfiguration = new DeviceSubscriptionsConfiguration(m_client, deviceName);
                // Blocks for up to 10000 ms, which is SubscriptionTimeoutMs. It stays inside the
                // lock held by ChangeOptions, so every other device waits for it too.
                if (!subscriptionsConfiguration.ConfigureAndWaitForCompletionOrTimeout(SubscriptionTimeoutMs))
                {
                    s_log.TraceEvent(TraceEventType.Error, 0, "ConfigureSubscriptions({0}) failed to complete in time {1}ms.", deviceName, SubscriptionTimeoutMs);
                    return false;
                }

                // Remember the subscriptions configuration for later deconfigure on close
                DeviceSubscriptionsConfiguration = subscriptionsConfiguration;

                // Yipeee!
                s_log.TraceEvent(TraceEventType.Information, 0, "ConfigureSubscriptions({0}) completed successfully.", deviceName);
                return true;
            }
            finally
            {
                // The finally block pairs a Stop trace with the Start trace on every path,
                // including exceptions.
                s_log.TraceEvent(TraceEventType.Stop, 0, "ConfigureSubscriptions");
            }
        }

        private bool DeconfigureSubscriptions()
        {
            // Returns false when no subscription was ever configured, so Close on a
            // never-configured driver still succeeds.
            if (DeviceSubscriptionsConfiguration == null) return false;
            return DeviceSubscriptionsConfiguration.DeconfigureAndWaitForCompletionOrTimeout(SubscriptionTimeoutMs);
        }

        private void OnSerialDataReceived([NotNull] object sender, [NotNull] SerialDataEventArgs e)
        {
            // Check whose data this is: ignore if not ours
            if (e.DeviceName == UpdateOutline)
            {
                m_dataBuffer.WriteData(e.Data); // Add data to buffer
                return;
            }

            s_log.TraceEvent(TraceEventType.Warning, 0, "Device name mismatch: received data from \"{0}\", our device is \"{1}\".", e.DeviceName, UpdateOutline);
        }

        #endregion
    }

    #endregion

    internal class BuilderInfo : DeviceProxy
    {
        #region Constructor(s)
        private BuilderInfo([NotNull] DanteFacade.Browsing.Device danteDevice, PRIRORA.TempestSerialProtocol.Connection connection)
            : base(connection, DeviceSoftwareExtractor)
        {
            m_browsingDevice = danteDevice;
        }
        #endregion

        private static readonly IExtractsSoftwareVersion DeviceSoftwareExtractor = new UIntSoftwareVersionExtractor();

        private readonly DanteFacade.Browsing.Device m_browsingDevice;

        #region Methods
        public static BuilderInfo ProcessTemplate([NotNull] DanteFacade.Browsing.Device danteDevice,
            [NotNull] FileDictionary dataDriver, out string errorMsg)
        {
            // Open connection to Dante device with initial tile detect and probe
            var connection = OpenAndInitConnection(danteDevice.Name, dataDriver, out errorMsg);
            // A null connection means errorMsg explains the failure; no proxy is built.
            return connection == null ? null : new BuilderInfo(danteDevice, connection);
        }
        #endregion

        #region Properties

        public DanteFacade.Browsing.Device BrowsingDevice
        {
            get { return m_browsingDevice; }
        }

        public override string DeviceId
        {
            get { return BrowsingDevice.Name; }
        }

        public override string DeviceSummary
        {
            // DeviceIdent and TileType are formatted as hexadecimal; the version is formatted as
            // is.
            get { return string.Format("{0}, Ident [0x{1:X}], Type [0x{2:X}], Ver [{3}]",
                BrowsingDevice.Name, DeviceIdent, TileType, SoftwareVersionOnHardware); }
        }

        #endregion

        public override string ToString()
        {
            return BrowsingDevice.Name;
        }
    }

    /// <summary>
    /// Manage access to remote serial devices.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    // ReSharper disable once InheritdocConsiderUsage
    internal sealed class AspectTable : RemoteSerialDevicesManager
    {
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private FileDictionary.PcitureList SerialDataDriverProvider { get; set; }

        [Import]
        private IChecksDeviceCompatibility CompatibilityChecker { get; set; }

        /// <summary>
        /// Blacklist of (incompatible) devices.
        /// </summary>
        private readonly HashSet<string> m_blacklist = new HashSet<string>();

        #region Constructor(s)

        [ImportingConstructor]
        private AspectTable([NotNull] IProvidesConMonClient provider)
            : base(new SerialPortsStore())
        {
            provider.ClientChanged += ChangeConnectionIndicator;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Whether or not we are currently able to interact with Dante devices via serial port.
        /// </summary>
        public bool ConnectionIndicator
        {
            get { return m_connectionIndicator; }
            private set
            {
                // The event fires only on a real change, so repeated client updates with the same
                // availability raise nothing.
                if (ConnectionIndicator == value) return;
                m_connectionIndicator = value;

                OnConnectionLossEvent();
            }
        }
        #endregion

        #region Events

        /// <summary>Raised when the ability to interact with Dante devices is lost or gained.</summary>
        public event EventHandler ConnectionLossEvent;

        #endregion

        #region Methods

        private void OnConnectionLossEvent()
        {
            ConnectionLossEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Gets the serial port to the specified device if one exists.
        /// </summary>
        /// <param name="device">The device to retrieve or, if nessesary, initialise the serial port for.</param>
        /// <param name="open">Whether or not the serial port should be opened on demand (if it is not already open).</param>
        public SerialPort GetSerialPortForDevice([NotNull] DanteFacade.Browsing.Device device, bool open = true)
        {
            var serialPort = SerialPortsStore.Ports.GetPortByRemoteDeviceId(device.Name);
            // With open set to false, a missing port stays null and no device traffic is started.
            // The result of OpenPortToDevice is discarded here, so only a null port shows failure.
            if (serialPort == null && open)
                // Open a new serial port to this device now
                OpenPortToDevice(device, out serialPort);

            return serialPort;
        }

        private void AddToBlacklist(DanteFacade.Browsing.Device device)
        {
            lock (m_blacklist)
            {
                m_blacklist.Add(device.Name);
            }
        }

        private bool IsInBlacklist(DanteFacade.Browsing.Device device)
        {
            lock (m_blacklist)
            {
                return m_blacklist.Contains(device.Name);
            }
        }

        /// <summary>
        /// Open a new serial port to the specified device, handling any related exceptions
        /// that may be thrown by the protocol and returning success as boolean.
        /// </summary>
        /// <param name="device">The device to open a serial port to.</param>
        /// <param name="serialPort">The resultant opened port for the specified device if and only if successful.</param>
        private PortOpenResult OpenPortToDevice([NotNull] DanteFacade.Browsing.Device device, out SerialPort serialPort)
        {
            serialPort = null; // or will be. either way: initialise it.

            // Check device is not in the blacklist
            if (IsInBlacklist(device))
            {
                s_log.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice failed: {0} has previously been blacklisted.", device.Name);
                return PortOpenResult.DeviceIsBlacklisted;
            }

            // Get the ConMon client
            var client = m_conMonListener;

            if (client == null)
            {
                s_log.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: ConMon client is not ready.");
                return PortOpenResult.NoConMonClient;
            }

            // Get driver for serial data protocol, via both TX and RX channels
            FileDictionary dataDriver = SerialDataDriverProvider.ChangeOptions(client, device);
            if (dataDriver == null)
            {
                s_log.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build comms driver for {0}.", device.Name);
                return PortOpenResult.NoDeviceCommsDriver;
            }

            // Create and open serial port, including sending probe/version queries and waiting for responses.
            string errorMsg;
            var proxy = BuilderInfo.ProcessTemplate(device, dataDriver, out errorMsg);
            if (proxy == null)
            {
                s_log.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build Dante device proxy for {0}: {1}.", device.Name, errorMsg);
                return PortOpenResult.NoDeviceProxy;
            }

            // If the device properties were read but were not valid, the device answered wrongly.
            // If they were not read, nothing answered in time.
            if (!proxy.HasDevice)
            {
                // Determine if tile probed or not
                if (proxy.SerialPropertiesRead)
                {
                    s_log.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: {0} reported invalid properties (within timeout), so proxy failed to connect.", device.Name);
                    return PortOpenResult.ProxyFailedToConnect;
                }

                s_log.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: proxy timed-out connecting to {0}.", device.Name);
                return PortOpenResult.ProxyTimedOut;
            }

            s_log.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice constructed new proxy: {0}.", proxy.DeviceSummary);
            // The port is built and stored only once the proxy has a device, so the store never
            // holds a port to a device that has not answered.
            serialPort = new SerialPort(proxy);

            // Add port to store
            SerialPortsStore.AddPort(serialPort);
            s_log.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice opened new serial port with new proxy for {0}.", device.Name);
            return PortOpenResult.PortOpenedOk;
        }

        /// <summary>
        /// 查找并打开与指定 Dante 设备关联的串口（必要时）
        /// </summary>
        public DeviceOptions FindMenu([NotNull] DanteFacade.Browsing.Device device)
        {
            // Get port on demand:
            var serialPort = SerialPortsStore.Ports.GetPortByRemoteDeviceId(device.Name);
            // An existing port is returned without checking compatibility again.
            if (serialPort != null) return new DeviceOptions(serialPort, PortOpenResult.PortOpenedOk);

            // Waits up to 1500 for the compatibility check. Only a Compatible device goes on to
            // port opening; any other result is mapped and no port is returned.
            var compatibilityResult = CompatibilityChecker.CheckDeviceCompatibility(device, 1500);
            if (compatibilityResult == CompatibilityResult.Compatible)
            {
                PortOpenResult portOpenResult = OpenPortToDevice(device, out serialPort);
                return new DeviceOptions(serialPort, portOpenResult);
            }
            return new DeviceOptions(null, MapCompatabilityResults(compatibilityResult));
        }

        private static PortOpenResult MapCompatabilityResults(CompatibilityResult compatibilityResult)
        {
            switch (compatibilityResult)
            {
                case CompatibilityResult.Unsupported:
                    return PortOpenResult.Unsupported;
                case CompatibilityResult.InvalidDeviceCommsContract:
                    return PortOpenResult.InvalidDeviceCommsContract;
                case CompatibilityResult.InvalidDeviceComponent:
                    return PortOpenResult.InvalidDeviceComponent;
            }
            // Any unlisted result, including Compatible, maps to Unknown.
            return PortOpenResult.Unknown;
        }

        private static readonly SeverityTraceSource
            s_log = new SeverityTraceSource("DanteSerialUpdate.DanteSerialDevicesManager")
            {
                Switch = { Level = SourceLevels.Warning }
            };

        private bool m_connectionIndicator;
        private MultiCastStreamListener m_conMonListener;

        private void SetConMonListener([CanBeNull] MultiCastStreamListener conMonListener)
        {
            m_conMonListener = conMonListener;
            // The indicator is true exactly when a ConMon client is present.
            ConnectionIndicator = m_conMonListener != null;
        }

        private void ChangeConnectionIndicator([NotNull] object sender, EventArgs e)
        {
            // The sender is assumed to be the IProvidesConMonClient this manager subscribed to in
            // its constructor.
            var provider = (IProvidesConMonClient)sender;
            SetConMonListener(provider.ConMonClient);
        }
        #endregion
        #region DeviceOptions

        public class DeviceOptions
        {
            public DeviceOptions(SerialPort serialPort, PortOpenResult portOpenResult)
            {
                SerialPort = serialPort;
                PortOpenResult = portOpenResult;
            }

            public SerialPort SerialPort { get; }

            public PortOpenResult PortOpenResult { get; }
        }
        #endregion
    }

    [Export]
    internal sealed class ServerSerializer
    {
        #region Constructor(s)

        private ServerSerializer()
        {
        }

        #endregion

        #region Members

        private readonly object m_collectionLock = new object();
        private readonly Dictionary<SerialDataStreamComponent, DanteFacade.Browsing.Device> m_descriptorTable = new Dictionary<SerialDataStreamComponent, DanteFacade.Browsing.Device>(); // [SDSC -> device]
        private readonly Dictionary<DanteFacade.Browsing.Device, SerialDataStreamComponent> m_deviceTable = new Dictionary<DanteFacade.Browsing.Device, SerialDataStreamComponent>(); // [device -> SDSC]

        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("InboundSerialDataFilter", SourceLevels.Information);

        #endregion

        #region Methods

        /// <summary>
        /// Start incoming serial data from the specified Dante device (normally already known to be able to receive serial data).
        /// </summary>
        /// <returns><c>true</c> if serial data from the specified Dante device is (now) allowed; otherwise <c>false</c>.</returns>
        public bool JoinComponent([NotNull] DanteFacade.Browsing.Device danteDevice)
        {
            SerialDataStreamComponent serialDataStreamComponent;
            if (!TryGetSerialDataStreamComponent(danteDevice, out serialDataStreamComponent))
                // Device doesn't support serial streaming (or there was another configuration error)
                return false;

            lock (m_collectionLock)
            {
                if (m_descriptorTable.ContainsKey(serialDataStreamComponent))
                    // Already subscribed
                    return true;

                // Add the descriptor link first...
                s_log.TraceEvent(TraceEventType.Information, 0, "Allow incoming serial data from Dante device \"{0}\".", danteDevice.Name);
                m_descriptorTable[serialDataStreamComponent] = danteDevice;
                m_deviceTable[danteDevice] = serialDataStreamComponent;

                // ...then subscribe to serial data by Dante device
                serialDataStreamComponent.SerialDataReceived += OnComponentSerialDataReceived;
            }

            return true;
        }

        /// <summary>
        /// Stop incoming serial data from the specified Dante device (normally, only used for whitelist configurations).
        /// </summary>
        public void ViewPage([NotNull] DanteFacade.Browsing.Device danteDevice)
        {
            lock (m_collectionLock)
            {
                SerialDataStreamComponent serialDataStreamComponent;
                if (!m_deviceTable.TryGetValue(danteDevice, out serialDataStreamComponent))
                    // Not subscribed: nothing to do
                    return;

                // Remove the descriptor first...
                s_log.TraceEvent(TraceEventType.Information, 0, "Block incoming serial data from Dante device \"{0}\".", danteDevice.Name);
                m_descriptorTable.Remove(serialDataStreamComponent);
                m_deviceTable.Remove(danteDevice);

                // ...then unsubscribe
                serialDataStreamComponent.SerialDataReceived -= OnComponentSerialDataReceived;
            }
        }

        private bool TryGetSerialDataStreamComponent([NotNull] DanteFacade.Browsing.Device danteDevice, out SerialDataStreamComponent serialDataStreamComponent)
        {
            serialDataStreamComponent = null;

            var device = SerialUpdateManager.Instance.MessagingGateway.GetDevice(danteDevice);
            if (device == null) return false;

            var component = device.ComponentLookup.GetComponent(SerialDataStreamComponent.ComponentId);
            if (component == null) return false;

            serialDataStreamComponent = component as SerialDataStreamComponent;
            // A component found under the serial-stream id but of a different type leaves the out
            // value null, and then false is returned.
            return serialDataStreamComponent != null;
        }

        private void OnComponentSerialDataReceived([NotNull] object sender, EventArgs e)
        {
            // Get triggering component
            var serialDataStreamComponent = (SerialDataStreamComponent)sender;

            // Find related device, if subscribed
            DanteFacade.Browsing.Device danteDevice;
            lock (m_collectionLock)
            {
                // Only the lookup is done under the lock. The data read and the event forwarding
                // below run outside it, so a handler that calls JoinComponent or ViewPage cannot
                // deadlock on m_collectionLock.
                if (!m_descriptorTable.TryGetValue(serialDataStreamComponent, out danteDevice)) return;
            }

            // Get the serial data from the component
            byte[] serialData = serialDataStreamComponent.LastReceivedSerialData;
            if (serialData == null) return;

            // Forward the data: raise specialized event
            OnSerialDataReceived(new SerialDataEventArgs(danteDevice.Name, serialData));
        }

        /// <summary>
        /// Raised for incoming serial data from an allowed Dante device.
        /// </summary>
        public event EventHandler<SerialDataEventArgs> SerialDataReceived;

        private void OnSerialDataReceived(SerialDataEventArgs e)
        {
            SerialDataReceived?.Invoke(this, e);
        }

        #endregion
    }



    #region "SubSystem Control"

    /// <summary>
    /// Base class for Dante-specific serial device functionality.
    /// </summary>
    internal abstract class StoreTree : IProvidesProgramDataPath
    {
        #region Constructor(s)

        protected StoreTree()
        {
        }

        #endregion

        #region IProvidesProgramDataPath Members

        public DanteProgrammableDeviceHandler DeviceHandler
        {
            // These members always throw NotSupportedException, so callers must not use this type
            // as a data-path provider.
            get { throw new NotSupportedException(); }
        }

        public string DirectoryPath
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }

    #endregion
}
namespace DanteSerialUpdate
{


    ///<summary>
    /// Extension methods for memory block programming specifications.
    ///</summary>
    internal static class VectorService
    {
        public static FileDictionary ReplaceContext(
            this MemoryBlockProgrammingSpecification targetProgrammingSpecification)
        {
            // Each link from the specification down to the driver is checked, and each failure
            // reports a distinct message under the same parameter name.
            var port = targetProgrammingSpecification.SerialPort;
            if (port == null)
                throw new ArgumentException("Null serial port specified.",
                                            nameof(targetProgrammingSpecification));
            var proxy = port.DeviceProxy;
            if (proxy == null)
                throw new ArgumentException("Null device on specified serial port.",
                                            nameof(targetProgrammingSpecification));
            var driver = proxy.Connection.CommsDriver;
            if (driver == null)
                throw new ArgumentException("Null comms driver exposed by device on specified serial port.",
                                            nameof(targetProgrammingSpecification));
            // Only a FileDictionary driver is accepted; any other CommsDriver type is rejected.
            var result = driver as FileDictionary;
            if (result == null)
                throw new ArgumentException("Dante comms driver is required.",
                                            nameof(targetProgrammingSpecification));
            return result;
        }
    }
}
namespace DanteSerialUpdate
{
    #region "Utilities"

    /// <summary>
    /// Provides serial data stream subscription mechanism.
    /// </summary>
    internal sealed class FileConverter : TaskRunner<bool>
    {
        #region Constructor(s)

        public FileConverter()
            : base("DanteSerialUpdate.Subscriber")
        { }

        #endregion

        public void HidePlugin(SubscriptionRequest subscriptionRequest)
        {
            // A null or unsuccessful request cancels the wait, so TaskCallback returns false at
            // once rather than running until a timeout.
            if (subscriptionRequest != null && subscriptionRequest.WasSuccessful) m_response = true;
            else Cancellation.Cancel();
        }

        /// <summary>
        /// Task to subscribe to serial data event stream.
        /// </summary>
        protected override bool TaskCallback()
        {
            // Polls every 100 ms. A success flag that arrives after cancellation has been
            // requested is ignored, and the result is false.
            while (!Cancellation.IsCancellationRequested)
            {
                if (m_response) return true;
                Thread.Sleep(100);
            }

            return false;
        }

        /// <summary>
        /// volatile is needed because the flag is written on the request callback thread and read
        /// on the task thread.
        /// </summary>
        private volatile bool m_response;
    }

    /// <summary>
    /// Provides serial data stream unsubscription mechanism.
    /// </summary>
    internal sealed class WindowToken : TaskRunner<bool>
    {
        #region Constructor(s)

        public WindowToken()
            : base("DanteSerialUpdate.Unsubscriber")
        { }

        #endregion

        public void QuoteForm(SubscriptionRequest subscriptionRequest)
        {
            // Same rule as the subscriber: only a successful request ends the wait with true.
            if (subscriptionRequest != null && subscriptionRequest.WasSuccessful) m_response = true;
            else Cancellation.Cancel();
        }

        /// <summary>
        /// Task to unsubscribe to serial data event stream.
        /// </summary>
        protected override bool TaskCallback()
        {
            while (!Cancellation.IsCancellationRequested)
            {
                if (m_response) return true;
                Thread.Sleep(100);
            }

            return false;
        }

        private volatile bool m_response;
    }

    #endregion
    #region MenuItemStack

    internal sealed class MenuItemStack<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 m_id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 m_result;

        [DebuggerHidden]
        public MenuItemStack(T0 id, T1 result)
        {
            this.m_id = id;
            this.m_result = result;
        }

        public T0 id
        {
            get { return m_id; }
        }

        public T1 result
        {
            get { return m_result; }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var that = value as MenuItemStack<T0, T1>;
            return that != null && EqualityComparer<T0>.Default.Equals(m_id, that.m_id) && EqualityComparer<T1>.Default.Equals(m_result, that.m_result);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines the two field hashes: seed times multiplier, plus the id hash, times the
            // multiplier again, plus the result hash. The arithmetic wraps on overflow because the
            // project does not check overflow by default. Two instances with equal id and result
            // always hash alike, which matches Equals.
            var num = (unchecked(528317146 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(m_id)) * -1521134295;
            return num + EqualityComparer<T1>.Default.GetHashCode(m_result);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, "{{ id = {0}, result = {1} }}", m_id, m_result);
        }
    }

    #endregion
}
namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// The Description attributes carry the user-facing text for each outcome. PortOpenedOk is the
    /// only success value.
    /// </summary>
    public enum PortOpenResult
    {
        /// <summary>Indicates an unknown error</summary>
        [Description("Error: Unknown Error")]
        Unknown,
        /// <summary>Indicates that a device configuration is not supported.</summary>
        [Description("Unsupported Device")]
        Unsupported,
        /// <summary>Indicates an invalid device commscontract</summary>
        [Description("Error: Invalid Device Comms Contract")]
        InvalidDeviceCommsContract,
        /// <summary>Indicates an invalid device component</summary>
        [Description("Error: Invalid Device Component")]
        InvalidDeviceComponent,
        /// <summary>Indicates that the device has previously been blacklisted</summary>
        [Description("Error: Device Is Blacklisted")]
        DeviceIsBlacklisted,
        /// <summary>Indicates that the ConMon client is not ready</summary>
        [Description("Error: No ConMon Client")]
        NoConMonClient,
        /// <summary>Indicates that no comms driver could be built for the device</summary>
        [Description("Error: No Device Comms Driver")]
        NoDeviceCommsDriver,
        /// <summary>Indicates that no device proxy could be built for the device</summary>
        [Description("Error: No Device Proxy")]
        NoDeviceProxy,
        [Description("Error: Device Proxy Failed To Connect")]
        ProxyFailedToConnect,
        [Description("Error: Device Proxy Timed Out")]
        ProxyTimedOut,
        /// <summary>Indicates success in serial port creation</summary>
        [Description("Device Ok")]
        PortOpenedOk
    }
}
