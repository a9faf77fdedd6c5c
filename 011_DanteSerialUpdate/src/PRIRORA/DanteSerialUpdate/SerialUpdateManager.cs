/*
 * A shared, MEF-exported early-bootstrap component. It owns one Programmer and one ConMon
 * messaging gateway, and it reaches serial ports through an injected devices manager. The
 * constructor publishes the instance in a static field and registers the vendor message handler.
 * The class can close a device's pass-through port and block that device's inbound serial data. It
 * also builds ProgrammingSequencers that pair the target's opened port with the single shared
 * Programmer.
 */
using System.Diagnostics;
using System.ComponentModel.Composition;
using DanteFacade.Browsing;
using DanteSerialUpdate;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// This class accesses the serial update.
    /// </summary>
    [Export(typeof(IServerEarlyBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SerialUpdateManager : ServerEarlyBootstrapComponent
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(SerialUpdateManager), SourceLevels.Information);
        private readonly DanteSerialDevicesManager _subscriptionService;
        private readonly Programmer _programmer = new Programmer();
        private readonly PriroraConMonMessagingGateway _messagingGateway = new PriroraConMonMessagingGateway();

        /// <summary>
        /// Set by the constructor, whose assertion expects that only one instance is ever created,
        /// in line with the Shared creation policy.
        /// </summary>
        public static SerialUpdateManager Instance;

        [ImportingConstructor]
        private SerialUpdateManager(DanteSerialDevicesManager serialPortsStore)
        {
            PriroraAssert.Assert(Instance == null, "Instance == null");
            Instance = this;
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(WelveZo.Implementation.Messaging.MessageHandler.Instance);
            _subscriptionService = serialPortsStore;
        }

        /// <summary>
        /// This property provides granular control over the sequencing details of programming a target.
        /// </summary>
        public Programmer Programmer => _programmer;

        /// <summary>
        /// Provides control over some additional Dante messaging (ConMon) details.
        /// </summary>
        public PriroraConMonMessagingGateway MessagingGateway => _messagingGateway;

        /// <summary>
        /// Closes the serial connection to the device (pass-through) and blocks
        /// inbound serial data from the device.
        /// </summary>
        public void CloseConnectionToDevice(Device device)
        {
            if (device != null)
            {
                // The port is found by using the device name as the remote device id. If no port
                // is open, only the inbound-data block below applies.
                var activePort = _subscriptionService.SerialPortsStore.Ports.GetPortByRemoteDeviceId(device.Name);
                if (activePort != null)
                {
                    activePort.Disconnect();
                    _subscriptionService.SerialPortsStore.RemovePort(activePort);
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Closed serial connection to Dante device \"{0}\"", device.Name);
                }

                // Runs whether or not a port was found, so inbound data is blocked in both cases.
                InboundSerialDataFilter.Unsubscribe(device);
                traceSource.TraceEvent(TraceEventType.Information, 0, "Blocked inbound serial data from Dante device \"{0}\"", device.Name);
            }
        }

        public ProgrammingSequencer BuildProgrammingSequencer(DanteProgrammingSpecification specification, out string errorString)
        {
            // Gets the port for the specification's target device from the devices manager, or
            // opens one. A null result yields no sequencer and an error string.
            SerialPort serialPort = _subscriptionService.GetOrOpenPort(specification.Target, true);
            if (serialPort == null)
            {
                errorString = "Serial port could not be configured";
                return null;
            }

            errorString = string.Empty;
            // Every sequencer built here uses this manager's single Programmer, and each one
            // reconfigures it for every block it programs.
            return new ProgrammingSequencer(specification, serialPort, _subscriptionService, Programmer);
        }
    }
}
