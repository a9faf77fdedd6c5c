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
    /// <summary>
    /// A one-way client with no callback; keep-alives are optional and always expect a reply,
    /// because UseOneWayKeepAlive is not overridden.
    /// </summary>
    public class SimplexManagedClient<T> : ManagedClient<T> where T : class, IKeepAlive
    {
        private static readonly Dictionary<string, SeverityTraceSource> s_TraceMap = new Dictionary<string, SeverityTraceSource>();

        /// <summary>
        /// Registration with the manager, and the timer when useKeepAlive is set, happen in the
        /// base constructor, before the binding lookup can fail.
        /// </summary>
        public SimplexManagedClient(Uri address, bool useKeepAlive, params System.ServiceModel.Channels.Binding[] bindings)
            : base(address, useKeepAlive)
        {
            try
            {
                var bind = FindSimplexBinding(address, bindings);

                if (bind == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "SimplexManagedClient{0}: Could not determine Scheme for address {1}", DescribeType(), address);
                    // An unsupported scheme leaves the client registered with no channel;
                    // ConnectedOk stays false.
                    return;
                }

                if (bind.Scheme == Uri.UriSchemeNetTcp)
                {
                    // By default the EndpointAddress created from a Uri uses Spn based
                    // security - which is NTLM in this case, unless a local machine
                    // identity is supplied, which is invariably computer$, which
                    // NTLM does not like, and causes the protocol to negotiate, at
                    // high cost.
                    // So we use an anonymous id and get all faster.
                    EndpointAddress epAddress = new EndpointAddress(address, EndpointIdentity.CreateSpnIdentity(""));

                    m_factory = new ChannelFactory<T>(bind, epAddress);
                }
                else
                {
                    m_factory = new ChannelFactory<T>(bind, address.AbsoluteUri);
                }

                lock (m_clientLock)
                {
                    // Close and SendKeepAlive read m_client under this lock, so the channel and
                    // its handlers are set up together.
                    m_client = ((ChannelFactory<T>)m_factory).CreateChannel();

                    (m_client as ICommunicationObject).Closed += OnClosedOrFaulted;
                    (m_client as ICommunicationObject).Faulted += OnClosedOrFaulted;

                    try
                    {
                        // Without keep-alive no call is made here; the first remote call comes
                        // from the caller.
                        if (useKeepAlive)
                        {
                            // Keep alive is a remote method invoke that will only fail if
                            // we've somehow got a messed up connection.
                            //
                            var initialKeepAliveMessage = "Initial keep alive from " + typeof(T) + " (on " + Singleton<HostNetworkInfo>.Instance.GetMainIpAddress() + ")";
                            var initialKeepAliveResult = m_client.KeepAlive(initialKeepAliveMessage);

                            Trace.TraceEvent(TraceEventType.Information, 0, "SimplexManagedClient{0}: Initial keepalive returned \"{1}\"", DescribeType(), initialKeepAliveResult);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "SimplexManagedClient{0}: Subscribing to address \"{1}\" failed: {2}", DescribeType(), address, e);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "SimplexManagedClient{0}: Failed to open client {1}", DescribeType(), e);
            }
        }

        /// <summary>
        /// Cached per closed generic type, so every client of the same contract shares one trace
        /// source at Warning level.
        /// </summary>
        protected override SeverityTraceSource Trace
        {
            get
            {
                lock (s_TraceMap)
                {
                    var traceKey = "SimplexManagedClient" + DescribeType();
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
            return "<" + typeof(T).ToString().Substring(typeof(T).ToString().LastIndexOf('.') + 1) + ">";
        }

        // Search through the given list for one that matches the address scheme in the URI.
        // If a matching binding is not in the supplied list
        //   If Net.Tcp, return the appropriate default binding
        //   If Net.Pipe, return the appropriate default binding
        // If we don't find a uri appropriate binding, like http or ftp, then just return null.
        //
        private Binding FindSimplexBinding(Uri uri, IEnumerable<Binding> bindings)
        {
            var discriminator = new 
                {
                    Scheme = uri.Scheme,
                };

            Binding chosenBinding = null;
            if (bindings != null)
            {
                // The list is only copied when bindings is not already an IList, so a lazy
                // sequence is walked only once.
                var bindingsList = bindings as IList<Binding> ?? bindings.ToList();
                if (bindingsList.Any())
                {
                    chosenBinding = bindingsList.FirstOrDefault(b => b.Scheme == discriminator.Scheme);

                    if (chosenBinding == null)
                    {
                        // A non-empty list with no match is logged before the default bindings are
                        // tried; a null or empty list goes straight to the defaults.
                        Trace.TraceEvent(TraceEventType.Information, 0, "FindSimplexBinding: Could not find suitable binding in bindings provided for service {0}.", typeof(T));
                    }
                }
            }

            // Check if the address scheme matches one of the desired schemes
            if (chosenBinding == null)
            {
                if (discriminator.Scheme == Uri.UriSchemeNetTcp)
                {
                    chosenBinding = DefaultBindings.MakeDefaultTcpBinding();
                }

                if (discriminator.Scheme == Uri.UriSchemeNetPipe)
                {
                    chosenBinding = DefaultBindings.MakeDefaultNetPipeBinding();
                }
            }
            return chosenBinding;
        }
        public override void Show(string preamble)
        {
            Console.WriteLine("{0}Client for {1}", preamble, typeof(T));
            base.Show(preamble + "  ");
        }
        public override String ToString()
        {
            return base.ToString() + " For=" + typeof(T);
        }

    }
}
