/*
 * Exposes diagnostic console commands through MEF exports: a STOP command for inbound or outbound
 * monitoring messages, SUBscribe and UNSUBscribe commands for device channels, and a Routing
 * command level for opening, closing, listing and pinging device connections. The monitoring and
 * subscription commands parse their arguments with the ConMon.Command helpers. Each builds a
 * request whose Callback logs the later response, then traces whether Client accepted the request.
 * The routing commands share one DeviceFactory that is started when DriveScope is constructed and
 * stopped in its finalizer. CLOSE and PING look devices up by name among Device.GetAllDevices
 * before acting.
 */
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PluginProvider;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using VectorTree;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    #region Monitoring

    /// <summary>
    /// Exported under the ActivityService contract so composition can discover it; the command it
    /// offers is built anew on each read of Cmd.
    /// </summary>
    [Export(typeof(ActivityService))]
    class PathEditor : ActivityService
    {
        public PathEditor() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd
                ("STOP",
                 "Stop receiving inbound/outbound monitoring messages",
                 ProcessView,
                 ConMon.Command.MandatoryChannelTypeArg,
                 ConMon.Command.MandatoryChannelDirectionArg);
            }
        }

        /// <summary>
        /// Returns silently when either mandatory argument cannot be extracted. Otherwise the
        /// request goes through RequestReceiveMonitoringMessages with false as its third
        /// constructor argument. The immediate boolean only reports acceptance; the outcome comes
        /// later through the callback.
        /// </summary>
        private void ProcessView(UserArgumentValues options)
        {
            string pathToExe = null;

            ChannelType channel;
            if (!ConMon.Command.ExtractChannelType(options, out channel))
                return;
            ChannelDirection direction;
            if (!ConMon.Command.ExtractChannelDirection(options, out direction))
                return;

            // Built once and captured by the callback, so the request trace and the response trace
            // name the same pair; for a direction that prints as D and a channel that prints as C,
            // the text is "D C monitoring messages".
            pathToExe = direction + " " + channel + " monitoring messages";

            MonitoringMessageRequest request = new MonitoringMessageRequest(channel, direction, false);
            request.Callback = response => ProcessDevice(response, pathToExe);
            if (Client.RequestReceiveMonitoringMessages(request))
            {
                ConMon.Command.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to stop receiving " + pathToExe + " accepted");
            }
            else
            {
                ConMon.Command.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "Request to stop receiving " + pathToExe + " rejected.");
            }
        }

        /// <summary>
        /// Runs when the response arrives; ErrorString from the returned request is appended
        /// verbatim to the trace line.
        /// </summary>
        private void ProcessDevice(MonitoringMessageRequest request, string pathToExe)
        {
            ConMon.Command.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
            "Response to request to stop receiving " + pathToExe + ": " + request.ErrorString);
        }
    }

    #endregion

    #region Channel Subscription

    [Export(typeof(DeploymentManager))]
    class DeploymentSerializer : DeploymentManager
    {
        public DeploymentSerializer() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("SUBscribe", "Subscribe to a channel on a device", Increase, CommonDiagnostics.MandatoryDeviceNameArg, ConMon.Command.MandatoryChannelTypeArg);
            }
        }

        /// <summary>
        /// Stops at the first missing argument; ExtractMandatoryDeviceName signals failure with
        /// null and ExtractChannelType with false. A rejected request is traced as a warning,
        /// unlike the unsubscribe path, which traces rejection as an error.
        /// </summary>
        private void Increase(UserArgumentValues options)
        {
            string deviceName = ConMon.Command.ExtractMandatoryDeviceName(options);
            if (deviceName == null)
                return;
            ChannelType channel;
            if (!ConMon.Command.ExtractChannelType(options, out channel))
                return;

            SubscriptionRequest request = new SubscriptionRequest(channel, deviceName);
            request.Callback = EnableForm;
            if (Client.Subscriptions.RequestSubscribe(request))
            {
                ConMon.Command.Trace.TraceEvent(TraceEventType.Information, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                ConMon.Command.Trace.TraceEvent(TraceEventType.Warning, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        /// <summary>
        /// Public and static, so it holds no instance state; it reads the channel and device name
        /// back from the request rather than from captured variables.
        /// </summary>
        public static void EnableForm(SubscriptionRequest request)
        {
            ConMon.Command.Trace.TraceEvent(TraceEventType.Information, 0,
                "Response to request to subscribe to " + request.Channel + " of " + request.DeviceName + ": " + request.ErrorString);
        }
    }

    [Export(typeof(DeploymentManager))]
    class PluginContext : DeploymentManager
    {
        public PluginContext() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd
                ("UNSUBscribe", "Unsubscribe from a device", FindTemplate, CommonDiagnostics.MandatoryDeviceNameArg, ConMon.Command.OptionalChannelTypeArg);
            }
        }

        /// <summary>
        /// The channel argument is optional. When ExtractChannelType returns false, the command
        /// falls back to every client subscription whose DeviceName equals the given name exactly
        /// and sends one unsubscribe request per match. If nothing matches, nothing is sent and
        /// nothing is printed.
        /// </summary>
        private void FindTemplate(UserArgumentValues options)
        {
            string deviceName = ConMon.Command.ExtractMandatoryDeviceName(options);
            if (deviceName == null)
                return;

            ChannelType channel;
            if (!ConMon.Command.ExtractChannelType(options, out channel))
            {
                // Unsubscribe from all subscriptions for this device's ClientSubscription 
                foreach (ClientSubscription cc in Client.Subscriptions.DeviceSubscriptions.Where(x => x.DeviceName == deviceName))
                {
                    DetachDevice(cc.Channel, deviceName);
                }
                // Prevents a further unsubscribe with whatever channel value the failed extraction
                // left behind.
                return;
            }

            DetachDevice(channel, deviceName);
        }

        /// <summary>
        /// Shared by both the single-channel and all-channels paths, so each request gets its own
        /// accepted or rejected trace and its own callback.
        /// </summary>
        private void DetachDevice(ChannelType channel, string deviceName)
        {
            SubscriptionRequest request = new SubscriptionRequest(channel, deviceName);
            request.Callback = UpdateMethod;
            if (Client.Subscriptions.RequestUnsubscribe(request))
            {
                ConMon.Command.Trace.TraceEvent(TraceEventType.Information, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                ConMon.Command.Trace.TraceEvent(TraceEventType.Error, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        public static void UpdateMethod(SubscriptionRequest request)
        {
            ConMon.Command.Trace.TraceEvent(TraceEventType.Information, 0,
                "Response to request to unsubscribe from " + request.Channel + " of " + request.DeviceName + ": " + request.ErrorString);
        }
    }

    #endregion

    #region Routing

    abstract class PathHelper : ICommand
    {
        protected PathHelper() { }

        public void AddToLevel(CmdLevel level)
        {
          
        }
    }

    [Export(typeof(ICommand))]
    class DriveScope : ICommand
    {
        /// <summary>
        /// MEF calls this constructor; the Shared policy means it receives the same
        /// EnvironmentAccessor instance as other importers that ask for a shared one.
        /// </summary>
        [ImportingConstructor]
		public DriveScope([Import(RequiredCreationPolicy = CreationPolicy.Shared)] EnvironmentAccessor path)
        {
            // The factory is started before the command level is built, so the connection commands
            // can use it as soon as the level is attached.
            messageSet = new PRIRORA.DanteDotNet.Routing.DeviceFactory(path.Environment);
            messageSet.Start();
            this.path = AttachPage();
        }

        ~DriveScope()
        {
            // Close all remaining open connections
            messageSet.Stop(true);
        }

        /// <summary>
        /// Each AddCmd call is made on the level returned by the previous call. The level returned
        /// by the last call is what the constructor stores and AddToLevel attaches.
        /// </summary>
        private CmdLevel AttachPage()
        {
            CmdLevel cmds = new CmdLevel("Routing", "Routing commands");

            CmdLevel res = cmds.AddCmd(new Cmd("Devices", "Print information about all devices to which connections have been opened",
            SaveProcess));

            cmds = res.AddCmd(new Cmd("OPENLocal", "Open a connection to the local device",
            DeletePath));

            res = cmds.AddCmd(new Cmd("OPENRemote", "Open a connection to a remote device",
            OpenPackage, CommonDiagnostics.MandatoryDeviceNameArg));

            cmds = res.AddCmd(new Cmd("CLOSE", "Close an open connection to a device",
            ToggleXmlFile, CommonDiagnostics.MandatoryDeviceNameArg));

            res = cmds.AddCmd(new Cmd("PING", "Ping a device",
            OrderConfig, CommonDiagnostics.MandatoryDeviceNameArg));

            return res;
        }

        /// <summary>
        /// Adds the level built once in the constructor, so every call attaches the same instance.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel index)
        {
            index.AddCmd(path);
        }

        /// <summary>
        /// Reads the "device name" argument and returns the first device whose Names.Name equals it
        /// exactly. On no match it prints a message and returns null, which callers treat as a
        /// reason to stop. Through these commands, only devices listed by Device.GetAllDevices can
        /// be closed or pinged.
        /// </summary>
        private Device UnregisterControl(UserArgumentValues index)
        {
            string name;
            index.GetValueForArgument("device name", out name);

            Device device = Device.GetAllDevices().FirstOrDefault(x => x.Names.Name == name);
            if (device == null)
            {
                Console.WriteLine("Failed to recover device with name \"{0}\".", name);
            }
            return device;
        }

        private void SaveProcess()
        {
            // Materialised into an array so that the printed count and the listed devices come
            // from one enumeration.
            Device[] devices = Device.GetAllDevices().ToArray();
            Console.WriteLine("Num devices: " + devices.Length);
            foreach (Device device in devices)
            {
                Console.WriteLine(device);
            }

        }

        private void DeletePath()
        {
            Device local = messageSet.OpenConnectionToLocalDevice();
            if (local == null)
            {
                Console.WriteLine("Failed to open connection to local device.");
            }
            else
            {
                Console.WriteLine("Successfully opened connection to local device.");
            }
        }

        /// <summary>
        /// Unlike CLOSE and PING, the name is passed straight to the factory with no lookup, since
        /// the device need not be listed yet; a null result means the connection failed.
        /// </summary>
        private void OpenPackage(UserArgumentValues index)
        {
            string toReceive;
            index.GetValueForArgument("device name", out toReceive);
            Device remote = messageSet.OpenConnectionToRemoteDevice(toReceive);
            if (remote == null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", toReceive);
            }
            else
            {
                Console.WriteLine("Successfully opened connection to \"{0}\".", toReceive);
            }
        }

        private void ToggleXmlFile(UserArgumentValues index)
        {
            Device device = UnregisterControl(index);
            if (device == null)
                return;
            if (!messageSet.CloseConnectionToDevice(device))
            {
                Console.WriteLine("Failed to close connection to \"{0}\".", device);
            }
            else
            {
                Console.WriteLine("Successfully closed connection to \"{0}\".", device);
            }
        }

        /// <summary>
        /// Sends the ping and returns at once. No message is printed on sending, and a reply line
        /// appears only if the callback runs.
        /// </summary>
        private void OrderConfig(UserArgumentValues index)
        {
            Device next = UnregisterControl(index);
            if (next == null)
                return;

            PingRequest pingRequest = new PingRequest();
            // The callback ignores the request it receives and prints the device captured here.
            pingRequest.Callback = request => ProcessDevice(next);
            next.NetworkProperties.RequestPing(pingRequest);
        }

        /// <summary>
        /// Used by the OPEN and CLOSE commands for connections; it is started in the constructor
        /// and stopped in the finalizer with true.
        /// </summary>
        private readonly PRIRORA.DanteDotNet.Routing.DeviceFactory messageSet;
        private readonly CmdLevel path;

        private void ProcessDevice(Device device)
        {
            Console.WriteLine(" Ping reply from " + device);
        }
    }

    #endregion
}
