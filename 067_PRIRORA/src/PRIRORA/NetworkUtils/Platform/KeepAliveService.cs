/*
 * Answers WCF keep-alive probes and reports each one to in-process subscribers. Each incoming
 * call, whether request-reply or one-way, may write a verbose trace, then raises KeepAliveReceived
 * with the message text and the caller's remote address. That address is read from the current WCF
 * OperationContext, so the helpers only give results while a service operation is running. The
 * request-reply form also returns a string naming this object's runtime type and the host's main
 * IP address. Subscribers are added and removed through a lock-free compare-and-swap loop on one
 * shared delegate field, so no lock is needed.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform {
    public class KeepAliveService : IKeepAlive {
        /// <summary>
        /// Returned unchanged by KeepAliveVersion so clients can check which protocol version they
        /// are talking to.
        /// </summary>
        private const int protoVersion = 1;
        private EventHandler<KeepAliveReceivedEventArgs> keepAliveReceivedHandler;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("NetworkUtils.KeepAliveService");

        public KeepAliveService() {
        }

        /// <summary>
        /// Delegates are immutable, so each try builds a new combined delegate from a snapshot.
        /// CompareExchange installs it only if the field still holds that snapshot; otherwise it
        /// returns the newer value and the loop retries with it.
        /// </summary>
        public event EventHandler<KeepAliveReceivedEventArgs> KeepAliveReceived {
            add {
                EventHandler<KeepAliveReceivedEventArgs> original;
                EventHandler<KeepAliveReceivedEventArgs> compare;
                EventHandler<KeepAliveReceivedEventArgs> combined;
                original = keepAliveReceivedHandler;
                do {
                    compare = original;
                    combined = (EventHandler<KeepAliveReceivedEventArgs>)Delegate.Combine(compare, value);
                    original = Interlocked.CompareExchange(ref keepAliveReceivedHandler, combined, compare);
                } while (original != compare);
            }

            // Same retry loop as add. If value is not subscribed, Delegate.Remove returns the
            // snapshot unchanged. Removing the last handler leaves the field null.
            remove {
                EventHandler<KeepAliveReceivedEventArgs> original;
                EventHandler<KeepAliveReceivedEventArgs> compare;
                EventHandler<KeepAliveReceivedEventArgs> filtered;
                original = keepAliveReceivedHandler;
                do {
                    compare = original;
                    filtered = (EventHandler<KeepAliveReceivedEventArgs>)Delegate.Remove(compare, value);
                    original = Interlocked.CompareExchange(ref keepAliveReceivedHandler, filtered, compare);
                } while (original != compare);
            }
        }

        public class KeepAliveReceivedEventArgs : EventArgs {
            private readonly string ipAddress;
            private readonly string message;

            public KeepAliveReceivedEventArgs(string message, string ipAddress) {
                this.message = message;
                this.ipAddress = ipAddress;
            }

            public string SenderIpAddress {
                get { return ipAddress; }
            }

            public string KeepAliveMessage {
                get { return message; }
            }

        }

        /// <summary>
        /// Returns null when there are no incoming message properties or no remote-endpoint
        /// property, for example over a transport that does not supply one.
        /// </summary>
        protected string GetCallersIpAddress() {
            string ipAddress = null;

            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            if (messageProperties != null) {
                if (messageProperties.ContainsKey(RemoteEndpointMessageProperty.Name)) {
                    if (messageProperties[RemoteEndpointMessageProperty.Name] is RemoteEndpointMessageProperty endpointProperty) {
                        ipAddress = endpointProperty.Address;
                    }
                }
            }

            return ipAddress;
        }

        protected string GetCallersScheme() {
            string scheme = null;

            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            if (messageProperties != null) {
                Uri via = messageProperties.Via;
                if (via != null) {
                    scheme = via.Scheme;
                }
            }

            return scheme;
        }

        public int KeepAliveVersion() { return protoVersion; }

        public string KeepAlive(string message) {
            // The check skips building the trace arguments, including the address lookup, when
            // verbose tracing is off.
            if (TraceSource.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose)) {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "KeepAlive: received \"{0}\" from {1}", message, GetCallersIpAddress());
            }

            // The ?. operator reads the field once, so a handler removed on another thread in the
            // meantime cannot cause a null call. Handlers run synchronously before the reply is
            // built.
            keepAliveReceivedHandler?.Invoke(this, new KeepAliveReceivedEventArgs(message, GetCallersIpAddress()));

            // GetType().Name gives the most-derived class name, so a subclass reports its own name
            // here.
            return "Keep alive reply sent from " + GetType().Name + " " +
                   Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
        }

        /// <summary>
        /// Declared one-way in the contract, so the client does not wait for this method to finish
        /// and gets nothing back.
        /// </summary>
        public void OneWayKeepAlive(string message) {
            if (TraceSource.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose)) {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "OneWayKeepAlive: received \"{0}\" from {1}", message, GetCallersIpAddress());
            }

            keepAliveReceivedHandler?.Invoke(this, new KeepAliveReceivedEventArgs(message, GetCallersIpAddress()));
        }

    }
}
