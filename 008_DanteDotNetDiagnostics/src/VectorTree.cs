/*
 * Defines ConMon commands for subscriptions, for receiving monitoring messages, for listing
 * channel types and directions, and for sending status messages. The two sub-levels, SUBscriptions
 * and RXMONitoring, derive from CommandLevelContainer. Each declares a nested abstract command
 * type that serves as a MEF contract, so only commands exported under that type are gathered into
 * that level, while the other commands export as plain Command. Commands that send requests parse
 * their arguments through base helpers and stop if parsing fails. They then send a request, trace
 * its boolean result as accepted or rejected, and trace the later response through a callback.
 */
namespace DanteDotNet.Diagnostics
{
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using PRIRORA.CmdInterp;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;
    using PRIRORA.UtilsLib;

    // MEF export of the subscriptions command level; its commands are imported by their own contract type.
    [Export(typeof(Command))]
    internal sealed class SubscriptionsCommandLevel : CommandLevelContainer<SubscriptionsCommandLevel.SubscriptionCommand>
    {
        public SubscriptionsCommandLevel()
        {
        }

        public override CmdLevel CommandLevel
        {
            get
            {
                // A new level is returned on every read, and CommandLevelContainer fills each one
                // with the imported subscription commands.
                return new CmdLevel("SUBscriptions", "Commands that configure subscriptions");
            }
        }

        /// <summary>
        /// Serves only as an export contract; GlobalSubscribeCommand and PrintSubscriptionsCommand
        /// export under it so they land in this level.
        /// </summary>
        public abstract class SubscriptionCommand : Command
        {
            protected SubscriptionCommand()
            {
            }
        }
    }

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(SubscriptionsCommandLevel.SubscriptionCommand))]
    internal class GlobalSubscribeCommand : SubscriptionsCommandLevel.SubscriptionCommand
    {
        public GlobalSubscribeCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "GSUBscribe",
                    "Globally subscribe to monitoring messages",
                    GlobalSubscribe,
                    MandatoryChannelTypeArg);
            }
        }

        private void GlobalSubscribe(UserArgumentValues arguments)
        {
            ChannelType channelType;
            // When the channel type cannot be extracted, the command ends without sending a
            // request.
            if (!ExtractChannelType(arguments, out channelType))
            {
                return;
            }

            SubscriptionRequest request = new SubscriptionRequest(channelType) { Callback = OnSubscribeResponse };
            // A false return means the client rejected the request outright, which is traced as a
            // warning; true only means it was accepted, and the actual result arrives later in
            // OnSubscribeResponse.
            if (!Client.Subscriptions.RequestGlobalSubscribe(request))
            {
                Trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Request to globally-subscribe to " + channelType + " channel rejected.");
            }
            else
            {
                Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Request to globally-subscribe to " + channelType + " channel accepted.");
            }
        }

        public static void OnSubscribeResponse(SubscriptionRequest request)
        {
            // Uses the channel stored on the request, since the callback receives nothing else.
            Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Response to request to global-subscribe to " + request.Channel + @": " + request.ErrorString);
        }
    }

    // MEF export as ConMon command.
    [Export(typeof(Command))]
    internal class PrintChannelDirectionsCommand : Command
    {
        public const string CommandName = "PDIRections";

        public PrintChannelDirectionsCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    CommandName,
                    "Print valid channel directions",
                    PrintChannelDirections);
            }
        }

        public static void PrintChannelDirections()
        {
            // The names come from the ChannelDirection enum itself, so the printed list follows
            // the enum's members.
            Console.WriteLine(
                @"ConMon channel directions: " + typeof(ChannelDirection).GetEnumNames().AsString(false));
        }
    }

    // MEF export as ConMon command.
    [Export(typeof(Command))]
    internal class PrintChannelTypesCommand : Command
    {
        public const string CommandName = "PCHannels";

        public PrintChannelTypesCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(CommandName, "Print valid channel types", PrintChannelTypes);
            }
        }

        public static void PrintChannelTypes()
        {
            // Works the same way as the directions command, listing the member names of the
            // ChannelType enum.
            Console.WriteLine(@"ConMon channel types: " + typeof(ChannelType).GetEnumNames().AsString(false));
        }
    }

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(SubscriptionsCommandLevel.SubscriptionCommand))]
    internal class PrintSubscriptionsCommand : SubscriptionsCommandLevel.SubscriptionCommand
    {
        public PrintSubscriptionsCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("Print", "Print subscriptions", PrintSubscriptions);
            }
        }

        private void PrintSubscriptions()
        {
            // Device subscriptions are printed before global ones, each under its own heading with
            // a count.
            PrintSubscriptions(Client.Subscriptions.DeviceSubscriptions, "Device subscriptions");
            PrintSubscriptions(Client.Subscriptions.GlobalSubscriptions, "Global subscriptions");
        }

        /// <summary>
        /// Takes a non-generic ICollection, so each entry is printed through its ToString. Example:
        /// two global subscriptions print "Global subscriptions (2)" followed by entries 1 and 2,
        /// while an empty collection prints only the heading with (0).
        /// </summary>
        private static void PrintSubscriptions(System.Collections.ICollection subscriptions, string title)
        {
            int count = subscriptions.Count;
            Console.WriteLine("{0} ({1})", title, count);
            if (count == 0)
            {
                return;
            }

            var index = 1;
            foreach (object subscription in subscriptions)
            {
                Console.WriteLine("{0}: {1} ", index++, subscription);
            }
        }
    }

    // MEF export of the RXMonitoring command level; its commands are imported by their own contract type.
    [Export(typeof(Command))]
    internal class RxMonitoringCommandLevel : CommandLevelContainer<RxMonitoringCommandLevel.RxMonitoringCommand>
    {
        public RxMonitoringCommandLevel()
        {
        }

        public override CmdLevel CommandLevel
        {
            get
            {
                // As with the subscriptions level, a fresh level is built on each read and filled
                // with the commands exported as RxMonitoringCommand.
                return new CmdLevel("RXMONitoring", "Commands that configure the reception of monitoring messages");
            }
        }

        /// <summary>
        /// Export contract for this level; StartReceivingCommand exports under it.
        /// </summary>
        public abstract class RxMonitoringCommand : Command
        {
            protected RxMonitoringCommand()
            {
            }
        }
    }

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(RxMonitoringCommandLevel.RxMonitoringCommand))]
    internal class StartReceivingCommand : RxMonitoringCommandLevel.RxMonitoringCommand
    {
        public StartReceivingCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "START",
                    "Start receiving inbound/outbound monitoring messages",
                    StartReceiving,
                    MandatoryChannelTypeArg,
                    MandatoryChannelDirectionArg);
            }
        }

        private void StartReceiving(UserArgumentValues arguments)
        {
            ChannelType channelType;
            ChannelDirection channelDirection;
            // The type is checked first, so an invalid type ends the command before the direction
            // is parsed; both must succeed before any request is built.
            if (!ExtractChannelType(arguments, out channelType))
            {
                return;
            }

            if (!ExtractChannelDirection(arguments, out channelDirection))
            {
                return;
            }

            // The text is built once and shared by the accept or reject trace and the later
            // response callback. Example: direction D and type Status give "D Status monitoring
            // messages".
            var description = new RequestDescription { text = channelDirection + " " + channelType + " monitoring messages" };
            MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, true)
                                             {
                                                 Callback =
                                                     description
                                                     .OnResponse
                                             };
            if (Client.RequestReceiveMonitoringMessages(request))
            {
                Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Request to start receiving " + description.text + " accepted");
            }
            else
            {
                // A rejection is traced as an error here, whereas GlobalSubscribeCommand traces a
                // rejection as a warning.
                Trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Request to start receiving " + description.text + " rejected.");
            }
        }

        /// <summary>
        /// Holds the description for the callback, which receives only the request; its OnResponse
        /// method is bound as the request's callback, so the text travels with the request.
        /// </summary>
        private sealed class RequestDescription
        {
            public string text;

            public void OnResponse(MonitoringMessageRequest request)
            {
                Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Response to request to start receiving " + text + @": "
                    + request.ErrorString);
            }
        }
    }

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(Command))]
    internal class StatusCommand : MonitoringMessageCommand
    {
        public StatusCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "STATus",
                    "Send a multicast status message using PRIRORA vendor ID, optionally with data",
                    SendStatus,
                    OptionalDataArgument);
            }
        }

        private void SendStatus(UserArgumentValues arguments)
        {
            // Status is not the metering channel, so the metering guard in
            // MonitoringMessageCommand lets this send through.
            SendMonitoringMessage(ChannelType.Status, ExtractOptionalData(arguments));
        }
    }
}
