/*
 * Builds a WCF duplex channel of contract T whose server calls back into a TCallback handler, on
 * top of the registration, keep-alive timer and teardown in ManagedClient<T>. The constructor
 * picks a binding from the URI scheme, creates the factory and channel, makes one two-way
 * KeepAlive call and, when the handler is a KeepAliveService, listens for the server's keep-alive
 * callbacks. Each callback stamps the tick count, and while that stamp is recent the base timer
 * sends one-way keep-alives instead of two-way ones. Close drops the callback subscription before
 * the base tears the channel down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkClientManagerLib
{
    public class DuplexManagedClient<T, TCallback> : ManagedClient<T> where T : class, IKeepAlive where TCallback : class
    {
        /// <summary>
        /// Static fields of a generic class are separate for each closed type, so each map only
        /// ever holds the one source keyed by this T and TCallback.
        /// </summary>
        private static readonly Dictionary<string, SeverityTraceSource> s_TraceMap = new Dictionary<string, SeverityTraceSource>();

        /// <summary>
        /// Environment.TickCount of the last keep-alive callback; it stays 0 until the first one
        /// arrives, which keeps UseOneWayKeepAlive false.
        /// </summary>
        private int m_lastKeepAlive;

        private const int m_defaultKeepAliveTimeoutMilliseconds = 30000;
        /// <summary>
        /// Set only when the handler is a KeepAliveService and OnKeepAliveReceived was subscribed;
        /// Close uses it to decide whether to unsubscribe.
        /// </summary>
        private bool m_childKeepAliveHandler;
        private TCallback m_callbackHandler;

        /// <summary>
        /// The base constructor has already registered this client and started the keep-alive
        /// timer, so an early return or a caught failure below leaves a registered client with a
        /// null channel, which the timer callback skips until Close.
        /// </summary>
        public DuplexManagedClient(TCallback callbackHandler, Uri address, OperationBehaviorReplacer behaviorReplacer, params System.ServiceModel.Channels.Binding[] bindings)
            : base(address, true)
        {
            m_callbackHandler = callbackHandler;

            try
            {
                var bind = FindDuplexBinding(address, bindings);
                // No binding for the scheme, e.g. an http address when no http binding was passed,
                // since only net.tcp and net.pipe get defaults.
                if (bind == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, String.Format("Could not determine Scheme for address {0}", address));
                    return;
                }

                if (bind.Scheme == Uri.UriSchemeNetTcp)
                {
                    // Discussion in SimplexManagedClient about this.
                    EndpointAddress epAddress = new EndpointAddress(address, EndpointIdentity.CreateSpnIdentity(""));

                    // The InstanceContext wraps the handler so the server's callbacks on this
                    // channel are dispatched to it.
                    m_factory = new DuplexChannelFactory<T>(new InstanceContext(callbackHandler), bind, epAddress);
                }
                else
                {
                    m_factory = new DuplexChannelFactory<T>(new InstanceContext(callbackHandler), bind, address.AbsoluteUri);
                }

                // The contract description is changed before CreateChannel below, so the channel
                // is built from the replaced behaviors.
                if (behaviorReplacer != null)
                    behaviorReplacer.ReplaceOperationContractBehavior(m_factory.Endpoint.Contract);

                // m_client is written under m_clientLock because the timer's SendKeepAlive reads
                // it under the same lock.
                lock (m_clientLock)
                {
                    // Closed and Faulted both route to OnClosedOrFaulted, which runs Close and
                    // then raises HasFaultedOrClosed.
                    m_client = ((DuplexChannelFactory<T>)m_factory).CreateChannel();

                    (m_client as ICommunicationObject).Closed += OnClosedOrFaulted;
                    (m_client as ICommunicationObject).Faulted += OnClosedOrFaulted;

                    // Keep alive is a remote method invoke that will only fail if we've somehow got a messed up connection.
                    try
                    {
                        var initialCall = "Initial keep alive from " + typeof(T) + " (on " + Singleton<HostNetworkInfo>.Instance.GetMainIpAddress() + ")";
                        // A failure here is only logged: the channel stays in place, and a later
                        // timer keep-alive that fails aborts it.
                        var reply = m_client.KeepAlive(initialCall);
                        Trace.TraceEvent(TraceEventType.Information, 0, String.Format("Initial keep-alive returned \"{0}\"", reply));
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, String.Format("Subscribing to address \"{0}\" failed: {1}", address, e));
                    }

                    if (callbackHandler is KeepAliveService)
                    {
                        // If we expect back a KeepAlive call from the associated KeepAliveServiceClient, set
                        // up time management to resolve the duplex question.
                        Trace.TraceEvent(TraceEventType.Information, 0, "Callback handler is a KeepAliveService (duplex keep alive)");

                        KeepAliveService keepAlive = callbackHandler as KeepAliveService;
                        // Each callback updates m_lastKeepAlive through OnKeepAliveReceived; the
                        // subscription also lets the handler reach this client until Close removes
                        // it.
                        keepAlive.KeepAliveReceived += OnKeepAliveReceived;
                        m_childKeepAliveHandler = true;
                    }
                    else
                    {
                        Trace.TraceEvent(TraceEventType.Information, 0, "Callback handler is not a KeepAliveService (no duplex keep alive)");
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("Failed to open client: {0}", e));
            }
        }

        private void OnKeepAliveReceived(object sender, KeepAliveService.KeepAliveReceivedEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("KeepAliveReceived: Keep alive message \"{0}\" received from {1}", e.KeepAliveMessage, e.SenderIpAddress));
            // Read without a lock by UseOneWayKeepAlive on the timer thread; an int write is
            // atomic, so the reader sees either the old or the new stamp.
            m_lastKeepAlive = Environment.TickCount;
        }

        public override void Close()
        {
            // Unsubscribing before base.Close stops callbacks that arrive during teardown from
            // stamping this client.
            if (m_childKeepAliveHandler)
            {
                var keepAlive = m_callbackHandler as KeepAliveService;
                if (keepAlive != null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Close: De-register keep-alive callback.");
                    keepAlive.KeepAliveReceived -= OnKeepAliveReceived;
                }
                else
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Close: Could not de-register keep-alive callback.");
                }
            }

            base.Close();
        }

        /// <summary>
        /// True while a keep-alive arrived within the last 30000 ms: with m_lastKeepAlive 1000 the
        /// check holds until TickCount reaches 31000. TickCount wraps about every 24.9 days, so
        /// the elapsed time is taken as a wrapping difference.
        /// </summary>
        protected override bool UseOneWayKeepAlive()
        {
            int elapsed = unchecked(Environment.TickCount - m_lastKeepAlive);
            // The zero test covers the time before any callback, and elapsed >= 0 rejects a
            // negative difference.
            return m_lastKeepAlive != 0 && elapsed >= 0 && elapsed < m_defaultKeepAliveTimeoutMilliseconds;
        }
        protected override SeverityTraceSource Trace
        {
            get
            {
                lock (s_TraceMap)
                {
                    var traceKey = "DuplexManagedClient" + DescribeType();
                    SeverityTraceSource source;
                    if (s_TraceMap.TryGetValue(traceKey, out source))
                        return source;

                    source = new SeverityTraceSource(traceKey, SourceLevels.Warning);

                    s_TraceMap.Add(traceKey, source);

                    return source;
                }
            }
        }
        private string DescribeType()
        {
            // Keeps the text after the last dot of each type name: PRIRORA.Svc.IFoo gives IFoo,
            // and a name with no dot has LastIndexOf -1, so Substring(0) keeps it whole.
            return "<" + typeof(T).ToString().Substring(typeof(T).ToString().LastIndexOf('.') + 1) + ", " + typeof(TCallback).ToString().Substring(typeof(TCallback).ToString().LastIndexOf('.') + 1) + ">";

        }
        // if the binding is one of the ones in the bindings list use it
        // otherwise, if the address is Net.tcp or Net.Pipe, make the appropriate default binding for those
        // otherwise, return null.
        private Binding FindDuplexBinding(Uri uri, IEnumerable<Binding> bindings)
        {
            var discriminateThingy = new 
                {
                    Scheme = uri.Scheme,
                };
            Binding foundThingy = null;
            if (bindings != null)
            {
                // The first supplied binding with a matching Scheme wins; later bindings with the
                // same scheme are ignored.
                foundThingy = bindings.FirstOrDefault(b => b.Scheme == discriminateThingy.Scheme);
            }

            // Check if the address scheme matches one of the desired schemes
            if (foundThingy == null)
            {
                // Both checks run, but a scheme can equal only one of them; any other scheme with
                // no supplied binding leaves null.
                if (discriminateThingy.Scheme == Uri.UriSchemeNetTcp)
                {
                    foundThingy = DefaultBindings.MakeDefaultTcpBinding();
                }

                if (discriminateThingy.Scheme == Uri.UriSchemeNetPipe)
                {
                    foundThingy = DefaultBindings.MakeDefaultNetPipeBinding();
                }
            }
            return foundThingy;
        }
        public override void Show(string preamble)
        {
            // Held so that Close and SendKeepAlive, which take the same lock, can't swap m_client
            // while base.Show prints its state.
            lock (m_clientLock)
            {
                Console.WriteLine(String.Format("{0}Client for {1} with callback {2}", preamble, typeof(T), typeof(TCallback)));
                Console.WriteLine(String.Format("{0}Expecting duplex keep-alive {1}", preamble, m_childKeepAliveHandler));
                Console.WriteLine(String.Format("{0}Last keep-alive ticks {1}", preamble, m_lastKeepAlive));
                Console.WriteLine(String.Format("{0}Use one-way keep-alive {1}", preamble, UseOneWayKeepAlive()));
                base.Show(preamble + "  ");
            }
        }
        public override String ToString()
        {
            return base.ToString() + " For=" + typeof(T) + " C/B=" + typeof(TCallback);
        }
    }
}
