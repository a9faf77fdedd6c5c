/*
 * Provides the TRACE command, which toggles Verbose tracing of received ConMon control, monitoring
 * and metering messages, and a printer that shows client subscriptions as a table. TRACE builds
 * one switch argument per MessageTypeTracer. Each tracer holds two actions, one that attaches a
 * static handler to the matching ConMonClient event and one that detaches it, and each toggle runs
 * one or the other. The handlers name the sender by matching the message head's source device id
 * against all valid devices. ClientSubscriptionPrinter groups subscriptions by device name, sorts
 * each group by channel, and turns each endpoint mask into primary and secondary networks.
 */
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    sealed class TraceCommand: Command
    {
        /// <summary>
        /// The array order sets the order of the TRACE switches and of the lines PrintTracingState
        /// prints. The chars c, m and e become the switch letters. Subscribe and Unsubscribe are
        /// set only through these initializers, and ToggleTracing invokes them, so each must be
        /// set.
        /// </summary>
        private readonly MessageTypeTracer[] messageTypes =
        {
            new MessageTypeTracer("control", 'c')
            {
                // The handlers are static methods, so the delegates created by += and -= compare
                // equal, and unsubscribing removes the handler that subscribing added.
                Subscribe = () => DanteAPI.ConMonClient.ReceivedControlMessage += OnControlMessage,
                Unsubscribe = () => DanteAPI.ConMonClient.ReceivedControlMessage -= OnControlMessage,
            },
            new MessageTypeTracer("monitoring", 'm')
            {
                Subscribe = () => DanteAPI.ConMonClient.ReceivedMonitoringMessage += OnMonitoringMessage,
                Unsubscribe = () => DanteAPI.ConMonClient.ReceivedMonitoringMessage -= OnMonitoringMessage,
            },
            new MessageTypeTracer("metering", 'e')
            {
                Subscribe = () => DanteAPI.ConMonClient.ReceivedMeteringMessage += OnMeteringMessage,
                Unsubscribe = () => DanteAPI.ConMonClient.ReceivedMeteringMessage -= OnMeteringMessage,
            }
        };

        private static void OnControlMessage(object sender, ControlMessageEventArgs e)
        {
            var src = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", src, e);
        }

        private static void OnMonitoringMessage(object o, MonitoringMessageEventArgs e)
        {
            var src = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", src, e);
        }

        private static void OnMeteringMessage(object o, MeteringMessageEventArgs e)
        {
            var src = GetSourceDeviceName(e.MeteringMessage.Head);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} sent {1}", src, e);
        }

        /// <summary>
        /// Searches every valid device for each message and takes the first whose id equals the
        /// head's SourceDeviceId. Devices whose SafelyGetDeviceId returns null are skipped. If
        /// nothing matches, the result is "unknown device".
        /// </summary>
        public static string GetSourceDeviceName(MessageHead head)
        {
            PriroraAssert.Assert(head != null);
            var devId = head.SourceDeviceId;
            var dev = Device.GetAllValidDevices().FirstOrDefault(device =>
            {
                var id = device.SafelyGetDeviceId();
                return id != null && id.Equals(devId);
            });
            return dev == null ? "unknown device" : dev.Name;
        }

        public override CmdBase Cmd
        {
            get
            {
                // The switch arguments are generated from messageTypes, so adding a tracer to the
                // array also adds its switch to TRACE.
                return new Cmd("TRACE",
                "Configure tracing of RX ConMon messages to " + Trace.Name + "; omit all args to see tracing configuration.",
                Execute,
                messageTypes.Select(tracer => tracer.ToArgument()).ToArray());
            }
        }

        void Execute(UserArgumentValues args)
        {
            // Without a ConMon client there are no events to hook, so the command stops before any
            // tracer is touched.
            if (!DanteAPI.ConMonClientExists)
            {
                Console.WriteLine("Error: no client to target for tracing.");
                return;
            }
            // Only the switches the user gave are selected. Each selected switch flips its type,
            // so running "TRACE -c" twice turns control tracing on and then off again.
            var typesToTrace = messageTypes.Where(tracer => args.ArgumentIsPresent(tracer.Name)).ToArray();

            // When no switches are given, the command reports the current state and changes
            // nothing.
            if (typesToTrace.Length == 0)
            {
                PrintTracingState();
                return;
            }

            foreach (var conMonMessageType in typesToTrace)
            {
                conMonMessageType.ToggleTracing();
            }
        }

        void PrintTracingState()
        {
            foreach( var record in messageTypes)
            {
                Console.WriteLine(record);
            }
            
        }

        private class MessageTypeTracer
        {
            readonly string name;
            readonly char shortName;
            private bool tracing;
            private Action subscribe;
            private Action unsubscribe;

            public MessageTypeTracer(string name, char shortName)
            {
                this.name = name;
                this.shortName = shortName;
            }

            private bool TracingState
            {
                get => tracing;

                set => tracing = value;
            }

            /// <summary>
            /// The state is flipped first and then read. A change from false to true subscribes,
            /// and a change from true to false unsubscribes, so the event hook always matches the
            /// stored state.
            /// </summary>
            public void ToggleTracing()
            {
                TracingState = !TracingState;
                if (TracingState)
                {
                    Subscribe();
                }
                else
                {
                    Unsubscribe();
                }
            }

            string Description => $"Toggle tracing of {Name} messages.";

            public string Name => name;
            public Argument ToArgument()
            {
                return new SwitchArgument(shortName, Name, Description);
            }

            public Action Subscribe
            {
                get => subscribe;

                set => subscribe = value;
            }

            public Action Unsubscribe
            {
                get => unsubscribe;

                set => unsubscribe = value;
            }

            /// <summary>
            /// This line is what PrintTracingState prints, for example "Tracing control: True".
            /// </summary>
            public override string ToString()
            {
                return "Tracing " + Name + ": " + TracingState;
            }
        }
    }
    sealed class ClientSubscriptionPrinter
    {
        /// <summary>
        /// Columns appear in the order listed here. The last two are built per endpoint from
        /// subscription.Addresses: availability shows the networks decoded from each endpoint's
        /// mask, and local addresses shows the endpoint's own addresses.
        /// </summary>
        static readonly Tabulator<ClientSubscription> Table = new Tabulator<ClientSubscription>(
                                                                     new ColumnDefinition<ClientSubscription>("device", subscription => subscription.DeviceName),
                                                                     new ColumnDefinition<ClientSubscription>("channel", subscription => subscription.Channel),
                                                                     new ColumnDefinition<ClientSubscription>("status", subscription => subscription.RxStatus),
                                                                     new ColumnDefinition<ClientSubscription>("valid", subscription => subscription.IsValid.ToCheckMarkString()),
                                                                     new ColumnDefinition<ClientSubscription>("inst. id", subscription => subscription.InstanceId),
                                                                     ColumnDefinition<ClientSubscription>.Build("availability", subscription => subscription.Addresses, endpoint => GetNetworks(endpoint).AsString(false, false, " ")),
                                                                     ColumnDefinition<ClientSubscription>.Build("local addresses", subscription => subscription.Addresses, endpoint => endpoint.Addresses.AsString(false, true, " ")));

        /// <summary>
        /// Bit 0 of the mask means Primary and bit 1 means Secondary; other bits are ignored. For
        /// example, mask 3 yields Primary then Secondary, mask 2 yields only Secondary, and mask 0
        /// yields nothing.
        /// </summary>
        static IEnumerable<NetworkId> GetNetworks(MultiNetworkEndpoint endpoint)
        {
            var mask = endpoint.Mask;
            if ((mask & 1) != 0)
            {
                yield return NetworkId.Primary;
            }

            if ((mask & 2) != 0)
            {
                yield return NetworkId.Secondary;
            }
        }

        /// <summary>
        /// An empty array prints a short message and skips the table. A null array throws on
        /// Length.
        /// </summary>
        public static void Print(ClientSubscription[] subscriptions)
        {
            var length = subscriptions.Length;
            if (length == 0)
            {
                Console.WriteLine("No client subscriptions.");
                return;
            }
            Console.WriteLine("Client subscriptions (count: {0}):", length);
            // GroupBy keeps device groups in the order each device name first appears, so devices
            // are not sorted alphabetically; only the channels within each device are ordered.
            Console.WriteLine(Table.Tabulate(subscriptions.GroupBy(subscription => subscription.DeviceName).SelectMany(group => group.OrderBy(subscription => subscription.Channel)), false));
        }
    }
}
