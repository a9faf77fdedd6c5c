/*
 * Implements a WCF keep-alive endpoint that reports each incoming message and the caller's remote
 * address through the KeepAliveReceived event. KeepAlive also returns a reply naming the service
 * type and the host's main IP address, while OneWayKeepAlive returns nothing. KeepAliveVersion
 * returns the fixed protocol version. The caller helpers read OperationContext.Current, so they
 * work only inside a service operation.
 */
using System;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.ServiceModel;
using System.Diagnostics;
using System.ServiceModel.Channels;

namespace PRIRORA.NetworkUtils
{
    public class KeepAliveService : IKeepAlive
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("NetworkUtils.KeepAliveService");
        private const int KeepAliveProtocolVersion = 1;

        public event EventHandler<KeepAliveReceivedEventArgs> KeepAliveReceived;

        public class KeepAliveReceivedEventArgs : EventArgs
        {
            private readonly string m_ipAddress;
            private readonly string m_message;

            public KeepAliveReceivedEventArgs(string message, string ipAddress)
            {
                m_message = message;
                m_ipAddress = ipAddress;
            }

            public string SenderIpAddress
            {
                get { return m_ipAddress; }
            }

            public string KeepAliveMessage
            {
                get { return m_message; }
            }
        }

        /// <summary>
        /// Returns null when the message carries no remote endpoint property.
        /// </summary>
        protected string GetCallersIpAddress()
        {
            string ipAddress = null;
            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            if (messageProperties != null && messageProperties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                if (messageProperties[RemoteEndpointMessageProperty.Name] is RemoteEndpointMessageProperty endpointProperty)
                {
                    ipAddress = endpointProperty.Address;
                }
            }

            return ipAddress;
        }

        /// <summary>
        /// Takes the scheme of the message's Via URI, or null when Via is absent.
        /// </summary>
        protected string GetCallersScheme()
        {
            string scheme = null;
            MessageProperties messageProperties = OperationContext.Current.IncomingMessageProperties;
            if (messageProperties != null)
            {
                Uri uri = messageProperties.Via;
                if (uri != null)
                    scheme = uri.Scheme;
            }

            return scheme;
        }
 
        public int KeepAliveVersion()
        {
            return KeepAliveProtocolVersion;
        }

        public string KeepAlive(string message)
        {
            // Checking the switch first avoids the endpoint lookup when verbose tracing is off.
            if (Trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "KeepAlive: received \"{0}\" from {1}", message, GetCallersIpAddress());
            }

            KeepAliveReceived?.Invoke(this, new KeepAliveReceivedEventArgs(message, GetCallersIpAddress()));

            // GetType().Name gives the runtime type, so a derived service reports its own class
            // name.
            return "Keep alive reply sent from " + GetType().Name + " " + Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
        }

        public void OneWayKeepAlive(string message)
        {
            if (Trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "OneWayKeepAlive: received \"{0}\" from {1}", message, GetCallersIpAddress());
            }

            // Raises the same event as KeepAlive, but the caller gets no reply.
            KeepAliveReceived?.Invoke(this, new KeepAliveReceivedEventArgs(message, GetCallersIpAddress()));
        }
    }
}
