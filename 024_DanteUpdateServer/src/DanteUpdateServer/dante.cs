// ReSharper disable once CheckNamespace
namespace DanteUpdateServer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using DanteFacade.Browsing;
    using DanteFacade.ConMon;

    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.Browsing;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.DanteUpdateServer;
    using PRIRORA.Severity;
    using PRIRORA.TempestDante;
    using PRIRORA.UtilsLib;

    using Version = PRIRORA.WelveZo.Version;

    /// <summary>
    /// Shared MEF part exported both as the ConMon client provider and as the TempestDante
    /// environment. It forwards every ConMon client change to all imported client consumers, such
    /// as PaneSettings and TextFileTable below. It relays browse events for devices that pass the
    /// filter to the NetworkActivityHandler singleton.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(PRIRORA.DanteDotNet.ConMon.IProvidesConMonClient))]
    [Export(typeof(TempestDanteEnvironment))]
    internal sealed class ToolbarStream : TempestDanteEnvironment, PRIRORA.DanteDotNet.ConMon.IProvidesConMonClient
    {
        /// <summary>
        /// An array snapshot taken once at construction. Consumers that appear later never receive
        /// the client.
        /// </summary>
        private readonly IRequiresConMonClient[] clientConsumers;

        /// <summary>
        /// Built once per instance. Null means no filtering, so every Device passes.
        /// </summary>
        private readonly NodeFilterSpecification? nodeFilterSpecification =
            NodeFilterProvidersImporter.Instance.BuildFilterSpecification();

        /// <summary>
        /// ImportMany gathers every exported IRequiresConMonClient part into the list.
        /// </summary>
        [ImportingConstructor]
        private ToolbarStream([ImportMany] IEnumerable<IRequiresConMonClient> list)
            : base(null)
        {
            this.clientConsumers = list.ToArray();
        }

        /// <summary>
        /// The order matters: base handling first, then audio monitoring subscriptions if a client
        /// exists, then the client is handed to every consumer, and only then is ClientAvailable
        /// raised. When the client has gone away, consumers are still called and receive null, but
        /// no event is raised.
        /// </summary>
        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();

            if (DanteAPI.ConMonClient != null)
            {
                this.SubscribeToAudioMonitoring();
            }

            foreach (IRequiresConMonClient component in this.clientConsumers)
            {
                component.SetConMonClient(DanteAPI.ConMonClient!);
            }

            // It's important the ConMon client is set on components before the event is raised.
            if ((DanteAPI.ConMonClient) != null)
            {
                this.ClientAvailable?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A node passes only if it is a Device and either there is no filter specification or at
        /// least one filter predicate accepts it. For example, with two filters a device matching
        /// only the second still passes. If the filter list is empty, Any returns false and nothing
        /// passes.
        /// </summary>
        private bool PassesFilter(NetworkNode node)
        {
            return node is Device && ((this.nodeFilterSpecification == null) || this.nodeFilterSpecification.Filters.Any(f => f.Predicate.Invoke(node)));
        }

        /// <summary>
        /// Base processing always runs. Only filtered devices reach the activity handler.
        /// </summary>
        protected override void ProcessNodeAdded(NetworkNode node)
        {
            base.ProcessNodeAdded(node);

            if (this.PassesFilter(node))
            {
                Singleton<NetworkActivityHandler>.Instance.ProcessNodeDetected(node);
            }
        }

        protected override void ProcessNodeModified(NetworkNode node)
        {
            base.ProcessNodeModified(node);

            if (this.PassesFilter(node))
            {
                Singleton<NetworkActivityHandler>.Instance.ProcessNodeModified(node);
            }
        }

        protected override void ProcessNodeRemoved(NetworkNode node)
        {
            base.ProcessNodeRemoved(node);

            if (this.PassesFilter(node))
            {
                Singleton<NetworkActivityHandler>.Instance.ProcessNodeRemoved(node);
            }
        }

        /// <summary>
        /// The pattern match gives the handler a typed Device, and the filter is applied to that
        /// same instance.
        /// </summary>
        protected override void ProcessNodeNetworkStatusChanged(NetworkNode networkNode, NodeNetworkStatus nodeNetworkStatus)
        {
            base.ProcessNodeNetworkStatusChanged(networkNode, nodeNetworkStatus);

            if (networkNode is Device dev && this.PassesFilter(dev))
            {
                Singleton<NetworkActivityHandler>.Instance.ProcessDeviceNetworkStatusChanged(dev, nodeNetworkStatus);
            }
        }

        /// <summary>
        /// Registers to receive monitoring messages for audio receive channels and subscribes
        /// globally to audio channels. This runs on each change that yields a non-null client, so a
        /// new client gets its own subscriptions.
        /// </summary>
        private void SubscribeToAudioMonitoring()
        {
            DanteAPI.ConMonClient!.ChannelRegistrar.RequestReceiveMonitoringMessages(new(
                                                                                 ChannelType.Audio,
                                                                                 ChannelDirection.Receive,
                                                                                 true));
            DanteAPI.ConMonClient!.GlobalChannelSubscriber.GlobalSubscribe(new(ChannelType.Audio));
        }

        /// <summary>
        /// Both explicit members read the live DanteAPI state rather than a cached copy.
        /// </summary>
        Client? PRIRORA.DanteDotNet.ConMon.IProvidesConMonClient.Client => DanteAPI.ConMonClient;

        public event EventHandler? ClientAvailable;

        bool PRIRORA.DanteDotNet.ConMon.IProvidesConMonClient.ClientIsAvailable => DanteAPI.ConMonClientExists;
    }

    /// <summary>
    /// MEF sets programDataPathLookup after construction, so AttachCondition works only on a
    /// composed instance. Calling it on a plain `new StoreStream()` would dereference null.
    /// </summary>
    [Export]
    internal class StoreStream
    {
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ProgramDataPathLookup programDataPathLookup;

        public StoreStream()
        {
        }

        /// <summary>
        /// An explicit loadPath is used as given, even if empty. Without one, the directory is
        /// looked up per device, and a null or empty result throws ArgumentException. If the
        /// directory gives no file tuples, that also throws ArgumentException, naming
        /// updateFilesDirectoryPath.
        /// </summary>
        public DanteProgrammingSpecification AttachCondition(Device device, string? loadPath = null)
        {
            if (loadPath == null)
            {
                loadPath = this.programDataPathLookup.GetProgramDataDirectory(device);
                if (String.IsNullOrEmpty(loadPath))
                {
                    throw new ArgumentException("Unsupported device", "device");
                }
            }

            var tuples = PRIRORA.SerialUpdate.ProgramDataHelper.GetFilePaths(loadPath);
            if (tuples == null)
            {
                throw new ArgumentException("Invalid directory", "updateFilesDirectoryPath");
            }

            return new DanteProgrammingSpecification(device, tuples);
        }
    }

    /// <summary>
    /// Subscribes to the singleton's DeviceAdded and DeviceRemoved events. An added device is
    /// registered with the messaging gateway and composed with the protect-mode and serial-stream
    /// components. A removed device has its connection closed and is dropped from the gateway.
    /// SetConMonClient must run before any DeviceAdded event, or the handler throws
    /// InvalidOperationException.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IRequiresConMonClient))]
    internal sealed class PaneSettings : IRequiresConMonClient
    {
        private static readonly SeverityTraceSource Source = new("IxsaRioMessagingPreparation");

        private Client? client;

        [ImportingConstructor]
        private PaneSettings()
        {
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded += this.OnDeviceAdded;

            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved += this.OnDeviceRemoved;
        }

        void IRequiresConMonClient.SetConMonClient(Client client)
        {
            this.client = client;
        }

        private void ConfigureDeviceForMessaging(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            Source.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "ConfigureDeviceForMessaging({0}).",
                browsingDevice);
            // Copied to a local so that a concurrent SetConMonClient cannot change it between the
            // null check and its use.
            Client? client = this.client;

            if (client == null)
            {
                throw new InvalidOperationException("No ConMon Client has been set.");
            }

            // Without an id the device is logged and left unregistered, so it gets no messaging
            // setup.
            var deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
            {
                Source.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "ConfigureDeviceForMessaging({0}) failed to obtain valid ID from device.",
                    browsingDevice);
                return;
            }

            // The using declaration disposes args when the method returns, after the device has
            // been built and composed.
            using var args = new DeviceConstructionArguments(
                                 browsingDevice.Name,
                                 client,
                                 this.GetSupportedDeviceContractVersions(browsingDevice),
                                 this);
            var device = SerialUpdateManager.Instance.MessagingGateway.BuildOnlineDevice(deviceId, args);
            if (device is null)
            {
                Source.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "ConfigureDeviceForMessaging({0}) failed to configure remote device.",
                    browsingDevice);
                return;
            }

            // A device that is already composed skips composition and also skips the online-flag
            // update below.
            if (device.ComponentLookup.IsComposed)
            {
                // Already composed.
                return;
            }

            // Components are keyed by their Id. ToDictionary throws ArgumentException if two
            // components share an Id.
            device.Compose(CreateComponents().ToDictionary(x => x.Id, x => x));

            // OnlineInternet sets IsOnline, Ambiguous sets IsOnlineAmbiguous, and any other status
            // leaves both false.
            var networkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(browsingDevice);
            device.IsOnline = networkStatus == NodeNetworkStatus.OnlineInternet;
            device.IsOnlineAmbiguous = networkStatus == NodeNetworkStatus.Ambiguous;
        }

        /// <summary>
        /// Creates fresh instances on every call, so each device owns its own components.
        /// </summary>
        private static IEnumerable<IxsaRioComponent> CreateComponents()
        {
            yield return new TreeNodeSerializer();
            yield return new SerialDataStreamComponent();
        }

        /// <summary>
        /// Uses the first registered DanteProgrammableDeviceHandler that handles the device. If
        /// there is none, it logs a warning and returns an empty set, not null. Copying into a
        /// HashSet collapses duplicate versions.
        /// </summary>
        private HashSet<Version>? GetSupportedDeviceContractVersions(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            var programmableDevice = PRIRORA.SerialUpdate.ProgrammableDeviceHandlerRegistry.Instance.All
                                                 .OfType<DanteProgrammableDeviceHandler>()
                                                 .FirstOrDefault(h => h.HandlesDevice(browsingDevice));
            if (programmableDevice == null)
            {
                Source.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning,
                    0,
                    "No handler available for {0}; supported device contracts can not be set.",
                    browsingDevice);
                return new HashSet<Version>();
            }

            return new HashSet<Version>(programmableDevice.SupportedDeviceContractVersions);
        }

        /// <summary>
        /// Without an id it only logs, so the connection is not closed and the gateway entry is
        /// kept.
        /// </summary>
        private void DeconfigureDeviceForMessaging(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            var deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
            {
                Source.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "DeconfigureDeviceForMessaging({0}) failed to obtain valid ID from device.",
                    browsingDevice);
                return;
            }

            // Closes the connection first, then removes the device from the gateway.
            SerialUpdateManager.Instance.CloseConnectionToDevice(browsingDevice);
            SerialUpdateManager.Instance.MessagingGateway.RemoveDevice(deviceId);
        }

        private void OnDeviceAdded(object sender, BrowsedDeviceEventArgs args)
        {
            this.ConfigureDeviceForMessaging(args.Device);
        }

        private void OnDeviceRemoved(object sender, BrowsedDeviceEventArgs args)
        {
            this.DeconfigureDeviceForMessaging(args.Device);
        }
    }

    /// <summary>
    /// Receives the ConMon client as one of ToolbarStream's consumers and re-exposes it through the
    /// DanteSerialUpdate provider interface.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(PRIRORA.DanteSerialUpdate.IProvidesConMonClient))]
    [Export(typeof(IRequiresConMonClient))]
    internal sealed class TextFileTable : PRIRORA.DanteSerialUpdate.IProvidesConMonClient, IRequiresConMonClient
    {
        private Client? client;

        public TextFileTable()
        {
        }

        Client? PRIRORA.DanteSerialUpdate.IProvidesConMonClient.ConMonClient => this.client;

        public event EventHandler? ClientChanged;

        private void RaiseClientChanged()
        {
            this.ClientChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ClientChanged on every call, even when the same client, or null, is set again.
        /// </summary>
        public void SetConMonClient(Client client)
        {
            this.client = client;
            this.RaiseClientChanged();
        }
    }
}
