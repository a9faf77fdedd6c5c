/*
 * Adds the TRACE console command, which switches tracing of received ConMon control, monitoring
 * and metering messages on and off. Each message kind has a MessageTracer that keeps an on/off
 * flag and a pair of actions that attach and detach a static handler on the matching ConMonClient
 * event. The command's switch arguments are built from these tracers. Running the command with no
 * switches prints each tracer's state; each switch that is given flips its tracer. The handlers
 * trace every message at Verbose level, prefixed with the name of the sending device.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    sealed class ConMonTraceCommand : Command
    {
        public ConMonTraceCommand()
        {
        }

        /// <summary>
        /// The three handlers differ only in where they find the message head; each one names the
        /// sender and then traces the event args.
        /// </summary>
        private static void OnControlMessage(object sender , ControlMessageEventArgs e)
        {
            string s = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, 
                "{0} sent {1}", s, e);
        }
        private static void OnMonitoringMessage(object sender , MonitoringMessageEventArgs e)
        {
            string s = GetSourceDeviceName(e.Message.Head);
            Trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0,
                "{0} sent {1}", s, e );
        }
        private static void OnMeteringMessage(object sender , MeteringMessageEventArgs e )
        {
            string s = GetSourceDeviceName(e.MeteringMessage.Head);
            Trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0,
                "{0} sent {1}", s, e );
        }
        /// <summary>
        /// Looks up the sender by matching the head's SourceDeviceId against every valid device,
        /// one by one. Devices whose id comes back null are skipped. The method returns the first
        /// match's name, or "unknown device" when nothing matches.
        /// </summary>
        public static string GetSourceDeviceName(MessageHead head)
        {
            PriroraAssert.Assert( head != null );
            var deviceId = head.SourceDeviceId;
            var device = Device.GetAllValidDevices().FirstOrDefault(candidate =>
            {
                DeviceId candidateId = candidate.SafelyGetDeviceId();
                return candidateId != null && candidateId.Equals(deviceId);
            });
            if (device == null) return "unknown device";
            return device.Name;
        }
        public override CmdBase Cmd
        {
            get
            {
                // The switch arguments come from the tracers array, one SwitchArgument per message
                // kind, so adding a tracer also adds its switch.
                return new Cmd("TRACE", "Configure tracing of RX ConMon messages to "+Trace.Name
                    + "; omit all args to see tracing configuration." , ToggleTracing , tracers.Select(tracer => tracer.ToArgument()).ToArray());
            }
        }
        private void ToggleTracing(UserArgumentValues args)
        {
            // Without a client, the subscribe actions would have no ConMonClient events to attach
            // to, so the command stops here.
            if (!ConMonClientExists)
            {
                Console.WriteLine( "Error: no client to target for tracing." );
                return;
            }

            MessageTracer[] selected = tracers.Where(tracer =>
                args.ArgumentIsPresent( tracer.Name )).ToArray();
            // No switches given means a query: the current state is printed and nothing is
            // toggled.
            if (selected.Length == 0 )
            {
                PrintTracingConfiguration();
            }
            else
            {
                // Giving a switch flips that tracer, so giving the same switch twice in a row
                // turns its tracing on and then off again.
                foreach (MessageTracer tracer in selected )
                {
                    tracer.Toggle();
                }
            }
        }

        private void PrintTracingConfiguration()
        {
            foreach (MessageTracer tracer in tracers)
            {
                Console.WriteLine(tracer);
            }
        }
        /// <summary>
        /// Pairs a switch name and shortcut with the actions that attach and detach one event
        /// handler.
        /// </summary>
        private class MessageTracer
        {
            private readonly string name;
            private readonly char shortcut;
            /// <summary>
            /// Starts false, so the first Toggle subscribes. The flag is what keeps each += matched
            /// by a later -=.
            /// </summary>
            private bool tracing;
            private Action subscribe;
            private Action unsubscribe;
           
            public MessageTracer( string name, char shortcut )
            {
                this.name = name;
                this.shortcut = shortcut;
            }

            private bool TracingState
            {
                get
                {
                    return tracing;
                }
                set
                {
                    tracing = value;
                }
            }
           
            public void Toggle()
            {
                // The flag is flipped first and then read, so true means the handler has just been
                // attached and false means it has just been detached.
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

            private string Description => $"Toggle tracing of {Name} messages.";

            public string Name => name;

            public Argument ToArgument()
            {
                return new SwitchArgument( shortcut , Name , Description );
            }

            public Action Subscribe
            {
                get
                {
                    return subscribe;
                }
                set
                {
                    subscribe = value;
                }
            }
            public Action Unsubscribe
            {
                get
                {
                    return unsubscribe;
                }
                set
                {
                    unsubscribe = value;
                }
            }

            public override string ToString()
            {
                // For example, "Tracing control: False" before the control switch has ever been
                // given.
                return $"Tracing {Name}: {TracingState}";
            }
        }

        /// <summary>
        /// Shortcuts: c for control, m for monitoring, e for metering. Each tracer's actions attach
        /// and detach the same static method, so unsubscribing removes exactly the handler that
        /// subscribing added.
        /// </summary>
        private readonly MessageTracer[] tracers = {
            new MessageTracer( "control" , 'c' )
            {
                Subscribe = () => ConMonClient.ReceivedControlMessage += OnControlMessage ,
                Unsubscribe = () => ConMonClient.ReceivedControlMessage -= OnControlMessage
            } ,
            new MessageTracer( "monitoring" , 'm' )
            {
                Subscribe = () => ConMonClient.ReceivedMonitoringMessage += OnMonitoringMessage ,
                Unsubscribe = () => ConMonClient.ReceivedMonitoringMessage -= OnMonitoringMessage
            } ,
            new MessageTracer( "metering" , 'e' )
            {
                Subscribe = () => ConMonClient.ReceivedMeteringMessage += OnMeteringMessage ,
                Unsubscribe = () => ConMonClient.ReceivedMeteringMessage -= OnMeteringMessage
            } ,
        };
    }
}
