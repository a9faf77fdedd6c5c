/*
 * Builds the ConMon command level from every imported Command. It also hooks the shared ConMon
 * client's control, monitoring and metering events, so each received message is traced at Verbose
 * level with the sending device's name. The level is created once in the constructor and handed to
 * the interpreter through AddToLevel. A device name is found by searching all browsed devices for
 * one whose Dante device ID equals the message's source device ID.
 */
namespace DanteDotNet.Diagnostics
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;

    // MEF export as "command collection" such that does not expose its type.
    [Export(typeof(ICommand))]
    internal class ConMonCommands : ICommand
    {
        private readonly CmdLevel commandLevel;

        [ImportingConstructor]
        // Import ConMon command builder and commands such that representations of each command is available.
        // On command building, subscribe to client events for tracing received messages.
        // Also import all known ConMon commands, importing each command's name and code.
        public ConMonCommands([Import] ClientBuilder clientBuilder, [ImportMany] IEnumerable<Command> commands)
        {
            // The handlers are static methods, so the client's events hold no reference to this
            // object.
            SubscribeToClient(clientBuilder.Client);
            commandLevel = CreateCommandLevel(commands);
        }

        private static void OnReceivedControlMessage(object sender, ControlMessageEventArgs e)
        {
            var deviceName = GetDeviceName(e.Message.Head);
            Command.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        private static void OnReceivedMonitoringMessage(object sender, MonitoringMessageEventArgs e)
        {
            var deviceName = GetDeviceName(e.Message.Head);
            Command.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        private static void OnReceivedMeteringMessage(object sender, MeteringMessageEventArgs e)
        {
            // Metering events expose their message through MeteringMessage rather than Message,
            // hence the different path to the head.
            var deviceName = GetDeviceName(e.MeteringMessage.Head);
            Command.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        /// <summary>
        /// Searches GetAllDevices in order on every received message; if no device matches, the
        /// text "unknown device" is traced in place of a name.
        /// </summary>
        public static string GetDeviceName(DanteFacade.ConMon.MessageHead head)
        {
            // The matcher object carries the ID into the predicate handed to FirstOrDefault.
            var matcher = new DeviceIdMatcher { deviceId = head.SourceDeviceId };
            var device = DanteFacade.Browsing.Device.GetAllDevices().FirstOrDefault(matcher.Matches);
            if (device == null)
            {
                return "unknown device";
            }

            return device.Name;
        }

        private void SubscribeToClient(Client client)
        {
            client.ReceivedControlMessage += OnReceivedControlMessage;
            client.ReceivedMonitoringMessage += OnReceivedMonitoringMessage;
            client.ReceivedMeteringMessage += OnReceivedMeteringMessage;
        }

        private static CmdLevel CreateCommandLevel(IEnumerable<Command> commands)
        {
            var level = new CmdLevel("Conmon", "ConMon commands");
            foreach (Command command in commands)
            {
                level.AddCmd(command.Cmd);
            }

            return level;
        }

        #region ICommand Members

        void ICommand.AddToLevel(CmdLevel level)
        {
            level.AddCmd(commandLevel);
        }
        #endregion

        private sealed class DeviceIdMatcher
        {
            public DanteFacade.DeviceId deviceId;

            public bool Matches(DanteFacade.Browsing.Device device)
            {
                return device.InstanceId.DanteDeviceId.Equals(deviceId);
            }
        }
    }
}
