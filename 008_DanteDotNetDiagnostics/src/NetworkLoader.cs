/*
 * Adds a TRACE command that switches tracing of received control, monitoring and metering ConMon
 * messages on and off, each kind on its own, and writes one verbose trace entry per message. The
 * client to trace is taken from DiagnosticClientProvider when the command is built. If the
 * provider has none yet, it is filled in later by a one-time ClientAvailable handler. The tracers
 * array holds one MessageTracer per message kind. Each tracer supplies a switch argument to Cmd,
 * keeps its on or off state, and adds or removes a static handler on the client's matching event.
 * The handlers use FindPath to name the sending device.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal sealed class NetworkLoader : Command {
        /// <summary>
        /// This stays null until a client exists. ConfigureTracing refuses to act while it is null.
        /// </summary>
        private Client targetClient;

        internal NetworkLoader() {
            targetClient = DiagnosticClientProvider.Instance.Client;
            // The handler removes itself when it runs, so the client is set at most once through
            // the event.
            if (targetClient == null)
                DiagnosticClientProvider.Instance.ClientAvailable += OnDiagnosticClientAvailable;
        }

        private static void TraceControlMessage (object sender,
                                                 ControlMessageEventArgs e) {
            string deviceName = FindPath (e.Message.Head);
            Trace.TraceEvent (TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        private static void TraceMonitoringMessage (object sender,
                                                    MonitoringMessageEventArgs e) {
            string deviceName = FindPath (e.Message.Head);
            Trace.TraceEvent (TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        private static void TraceMeteringMessage (object sender,
                                                  MeteringMessageEventArgs e) {
            string deviceName = FindPath (e.MeteringMessage.Head);
            Trace.TraceEvent (TraceEventType.Verbose, 0, "{0} sent {1}", deviceName, e);
        }

        /// <summary>
        /// Scans every valid device in turn and compares each device id with the message's source
        /// id. Devices with no id are skipped. The result is the first match's name, or "unknown
        /// device" when nothing matches.
        /// </summary>
        public static string FindPath(DanteFacade.ConMon.MessageHead head) {
            PriroraAssert.Assert(head != null);
            DeviceId sourceDeviceId = head.SourceDeviceId;
            Device device = Device.GetAllValidDevices().FirstOrDefault(candidate => {
                DeviceId deviceId = candidate.SafelyGetDeviceId();
                return deviceId != null && deviceId.Equals(sourceDeviceId);
            });
            return device == null ? "unknown device" : device.Name;
        }

        private void OnDiagnosticClientAvailable (object sender,
                                                  EventArgs e) {
            // The cast assumes the event is raised by DiagnosticClientProvider. Any other sender
            // throws InvalidCastException.
            DiagnosticClientProvider provider = (DiagnosticClientProvider)sender;
            provider.ClientAvailable -= OnDiagnosticClientAvailable;
            targetClient = provider.Client;
        }

        /// <summary>
        /// Each tracer adds one switch argument made from its name and switch character. This
        /// relies on the tracers field initializer having already run.
        /// </summary>
        public override CmdBase Cmd => new Cmd("TRACE", "Configure tracing of RX ConMon messages to " + Trace.Name + "; omit all args to see tracing configuration.", ConfigureTracing, tracers.Select(tracer=>tracer.ToArgument()).ToArray());

        /// <summary>
        /// Every switch present toggles its own tracer. Example: control is on and both control and
        /// metering are given; control turns off and unsubscribes, and metering turns on and
        /// subscribes.
        /// </summary>
        private void ConfigureTracing (UserArgumentValues args) {
            if (targetClient == null) {
                Console.WriteLine("Error: no client to target for tracing.");
                return;
            }
            MessageTracer[] selected = tracers.Where (tracer =>
                                                   args.ArgumentIsPresent (tracer.Name))
                                 .ToArray();
            // When no switch is given, the command only reports the state of every tracer.
            if (selected.Length == 0) {
                PrintTracingConfiguration();
                return;
            }

            foreach (MessageTracer tracer in selected) {
                tracer.Toggle (targetClient);
            }
        }

        private void PrintTracingConfiguration() {
            foreach (MessageTracer tracer in tracers) {
                Console.WriteLine (tracer);
            }
        }

        /// <summary>
        /// Tracing starts off. The state belongs to the tracer, not to a client, and Toggle does
        /// not check it against the client that is passed in.
        /// </summary>
        private sealed class MessageTracer {
            private readonly string name;
            private readonly char switchChar;
            private bool tracing;
            private Action<Client> subscribe;
            private Action<Client> unsubscribe;

            public MessageTracer(string name,
                                 char switchChar) {
                this.name = name;
                this.switchChar = switchChar;
            }

            private bool TracingState
            {
                get => tracing;
                set => tracing = value;
            }

            public void Toggle (Client client) {
                // The state is flipped first, so the new value decides whether to subscribe or
                // unsubscribe.
                TracingState = !TracingState;

                if (TracingState)
                    Subscribe(client);
                else
                    Unsubscribe(client);
            }

            private string Description => $"Toggle tracing of {Name} messages.";

            public string Name => name;

            public Argument ToArgument() {
                return new SwitchArgument (switchChar, Name, Description);
            }

            public Action<Client> Subscribe
            {
                get => subscribe;
                set => subscribe = value;
            }

            public Action<Client> Unsubscribe
            {
                get => unsubscribe;
                set => unsubscribe = value;
            }

            /// <summary>
            /// Example output: "Tracing control: True".
            /// </summary>
            public override string ToString() {
                return new StringBuilder().Append ("Tracing ")
                                          .Append (Name)
                                          .Append (": ")
                                          .Append (TracingState)
                                          .ToString();
            }
        }

        private readonly MessageTracer[] tracers = new[] {
            new MessageTracer ("control", 'c') {
                // The handlers are static methods, so the delegates made by += and -= compare
                // equal, and -= removes the handler that += added.
                Subscribe = client => client.ReceivedControlMessage += TraceControlMessage,
                Unsubscribe = client => client.ReceivedControlMessage -= TraceControlMessage
            },
            new MessageTracer ("monitoring", 'm') {
                Subscribe = client => client.ReceivedMonitoringMessage += TraceMonitoringMessage,
                Unsubscribe = client => client.ReceivedMonitoringMessage -= TraceMonitoringMessage
            },
            new MessageTracer ("metering", 'e') {
                Subscribe = client => client.ReceivedMeteringMessage += TraceMeteringMessage,
                Unsubscribe = client => client.ReceivedMeteringMessage -= TraceMeteringMessage
            }
        };
    }
}
