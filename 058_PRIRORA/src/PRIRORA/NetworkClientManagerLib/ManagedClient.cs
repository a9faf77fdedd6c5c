/*
 * Defines the shared life cycle of a WCF client wrapper. The non-generic base numbers each
 * instance, holds its address and client lock, and offers HasFaultedOrClosed, raised on a pool
 * thread. ManagedClient<T> registers with NetworkClientManager when constructed and can run a
 * one-shot timer that sends a keep-alive 10 seconds after construction, then re-arms 2 seconds
 * after each send. Derived constructors create m_factory and m_client; a close, a fault or a
 * failed keep-alive leads to OnClosedOrFaulted, which tears everything down through Close and then
 * raises the event.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkClientManagerLib
{
    public abstract class ManagedClient
    {

        /// <summary>
        /// Guards s_count so that concurrent constructors get distinct numbers: the first client is
        /// #1, the next #2.
        /// </summary>
        private static readonly object s_CountLock = new object();

        private static int s_count;
        private readonly DateTime m_created = DateTime.Now;

        /// <summary>
        /// Protects m_client and m_factory here and in the derived classes; ClientLock also returns
        /// it.
        /// </summary>
        protected readonly object m_clientLock = new object();

        protected readonly Uri m_address;

        /// <summary>
        /// Backing delegate for HasFaultedOrClosed, changed only through the CompareExchange loops
        /// below.
        /// </summary>
        private EventHandler m_managedClientEvent;

        public abstract bool ConnectedOk { get; }

        protected abstract SeverityTraceSource Trace { get; }

        protected ManagedClient(Uri address)
        {
            lock (s_CountLock)
            {
                m_clientNumber = ++s_count;
            }
            m_address = address;
        }

        private readonly int m_clientNumber;

        public abstract void Close();

        public object ClientLock
        {
             get
             {
                 return m_clientLock;
             }
        }

        protected void RaiseHasFaultedOrClosed()
        {
            // Handlers run on a pool task, not on the caller's thread, which may be inside a
            // channel's Closed or Faulted event or may hold m_clientLock; the caller returns
            // before they finish.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("ManagedClient.RaiseHasFaultedOrClosed");
                    // Takes a snapshot of the delegate, so a handler removed concurrently can't
                    // turn the field null between the check and the call.
                    var fired = m_managedClientEvent;
                    if (fired != null)
                    {
                        fired(this, new EventArgs());
                    }
                }
                catch (Exception e)
                {
                    // An exception from one handler skips the handlers after it in the invocation
                    // list, and it is only logged.
                    Trace.TraceEvent(TraceEventType.Error, 0, "RaiseHasFaultedOrClosed: Got exception: {0}", e);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        public event EventHandler HasFaultedOrClosed
        {
            add
            {
                EventHandler compare, orig;
                do
                {
                    compare = m_managedClientEvent;
                    // Delegates are immutable, so compare + value builds a new list; the swap
                    // succeeds only if the field still holds compare, otherwise another add or
                    // remove got there first and the loop retries with the fresh value.
                    orig = Interlocked.CompareExchange(ref m_managedClientEvent, compare + value, compare);
                }
                while (orig != compare);
            }

            remove
            {
                EventHandler compare, orig;
                do
                {
                    compare = m_managedClientEvent;
                    // Removing a handler that isn't subscribed yields the same list, and the swap
                    // stores it unchanged.
                    orig = Interlocked.CompareExchange(ref m_managedClientEvent, compare - value, compare);
                }
                while (orig != compare);
            }
        }
        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}Number {1}", preamble, m_clientNumber);
            Console.WriteLine("{0}Address \"{1}\"", preamble, m_address);
            Console.WriteLine("{0}Created at {1} alive for {2}", preamble, m_created, DateTime.Now - m_created);
        }
        public override String ToString()
        {
            return "#" + m_clientNumber + " Addr=" + m_address;
        }
        public String Host
        {
            get { return m_address.Host; }
        }
    }

    public abstract class ManagedClient<T> : ManagedClient, IDisposable where T : class, IKeepAlive
    {
        /// <summary>
        /// Delay before the first timer keep-alive; the derived constructor makes its own initial
        /// call before that.
        /// </summary>
        protected readonly TimeSpan m_initialKeepAliveDelay = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Gap between the end of one keep-alive run and the start of the next, not a fixed period.
        /// </summary>
        protected readonly TimeSpan m_keepAliveDelay = TimeSpan.FromSeconds(2);

        private readonly object m_timerLock = new object();
        /// <summary>
        /// Guards m_registered, so the add in the constructor and the single remove in Close don't
        /// interleave.
        /// </summary>
        private readonly object m_localClientHandleCreationMutex = new object();

        protected T m_client;
        private bool m_disposed;
        private Timer m_keepAliveTimer;
        protected System.ServiceModel.ChannelFactory m_factory;
        /// <summary>
        /// True from registration until Close has removed this client, so repeated Close calls
        /// remove it only once.
        /// </summary>
        private bool m_registered;
        protected ManagedClient(Uri address, bool useKeepAlive)
            : base(address)
        {
            lock (m_localClientHandleCreationMutex)
            {
                // Registration happens before the derived constructor builds the channel, so the
                // manager can list this client while its channel is still null, shown as Null
                // Client.
                NetworkClientManager.Instance.AddClient(this);
                m_registered = true;
            }
            if (useKeepAlive)
            {
                lock (m_timerLock)
                {
                    // An Infinite period makes the timer one-shot; SendKeepAlive re-arms it in its
                    // finally block, so two sends never overlap.
                    m_keepAliveTimer = new Timer(SendKeepAlive, null, m_initialKeepAliveDelay, Timeout.InfiniteTimeSpan);
                }
            }
        }

        private string DescribeType()
        {
            return "ManagedClient<" + typeof(T).ToString().Substring(typeof(T).ToString().LastIndexOf('.') + 1) + ">";
        }

        public T Client
        {
            get
            {
                return m_client;
            }
        }

        /// <summary>
        /// Derived classes subscribe this to the channel's Closed and Faulted events; Close runs
        /// first, so subscribers to HasFaultedOrClosed see a client that is already torn down and
        /// unregistered.
        /// </summary>
        protected void OnClosedOrFaulted(Object sender, EventArgs args)
        {
            Close();

            RaiseHasFaultedOrClosed();
        }

        /// <summary>
        /// False selects the two-way KeepAlive, whose failure or timeout throws and so exposes a
        /// dead channel; DuplexManagedClient returns true while server callbacks keep arriving.
        /// </summary>
        protected virtual bool UseOneWayKeepAlive()
        {
            return false;
        }

        public override bool ConnectedOk
        {
            get
            {
                lock (m_clientLock)
                {
                    // Created, Opening and Opened all count as connected; a null channel, as after
                    // Close or a failed constructor, does not.
                    return (m_client != null) &&
                           (((System.ServiceModel.IClientChannel)m_client).State != System.ServiceModel.CommunicationState.Closed) &&
                           (((System.ServiceModel.IClientChannel)m_client).State != System.ServiceModel.CommunicationState.Closing) &&
                           (((System.ServiceModel.IClientChannel)m_client).State != System.ServiceModel.CommunicationState.Faulted);
                }
            }
        }

        // Keep alive actually has 2 purposes:
        //  a) It checks that the channel is still useable and valid - if it fails the
        //     client is aborted, which closes it down and tells anyone listening.
        //  b) It tells the server which client type and host it comes from.
        //
        protected void SendKeepAlive(Object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(String.Format("ManagedClient{0}.SendKeepAlive", DescribeType()));
                // Use one way keep alive for a duplex client, as the two ways mean we can find who's not alive.
                //
                lock (m_clientLock)
                {
                    // Null after Close or after a failed derived constructor; then nothing is
                    // sent, but the timer is still re-armed below if it exists.
                    if (m_client != null)
                    {
                        try
                        {
                            var keepAliveMessage = "Keep alive from " + typeof(T) + " (on " + Singleton<HostNetworkInfo>.Instance.GetMainIpAddress() + ")";
                            if (UseOneWayKeepAlive())
                            {
                                m_client.OneWayKeepAlive(keepAliveMessage);
                            }
                            else
                            {
                                m_client.KeepAlive(keepAliveMessage);
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.TraceEvent(TraceEventType.Error, 0, String.Format("SendKeepAlive: Sending keep alive failed with: {0}", e.Message));
                            try
                            {
                                // m_clientLock is re-entrant, so a Close reached on this thread
                                // through the Closed or Faulted handler can take it again.
                                if (m_client != null)
                                {
                                    (m_client as System.ServiceModel.ICommunicationObject).Abort();
                                }
                            }
                            catch (Exception abortEx)
                            {
                                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("SendKeepAlive: Exception aborting failed client {0}", abortEx));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("SendKeepAlive: Unexpected exception: {0}", e));
            }
            finally
            {
                // Taken only after m_clientLock is released, the same order Close uses, so neither
                // path holds both locks at once.
                lock (m_timerLock)
                {
                    try
                    {
                        // Null once Close has disposed the timer, which ends the keep-alive cycle.
                        if (m_keepAliveTimer != null)
                        {
                            // Example: construction at 0 s, first send at 10 s; if that call takes
                            // 1 s, the next starts at about 13 s.
                            m_keepAliveTimer.Change(m_keepAliveDelay, Timeout.InfiniteTimeSpan);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, String.Format("SendKeepAlive: Exception resetting timer {0}", e));
                    }
                }
                ThreadManager.ClearDebugName();
            }
        }
        /// <summary>
        /// Repeated calls find m_client null, the timer null and m_registered false, so each
        /// teardown step runs at most once.
        /// </summary>
        public override void Close()
        {
            lock (m_clientLock)
            {
                if (m_client != null)
                {
                    try
                    {
                        var ic = (System.ServiceModel.IClientChannel)m_client;

                        // A faulted channel can't be closed gracefully, so both the channel and
                        // the factory are aborted.
                        if (ic.State == System.ServiceModel.CommunicationState.Faulted)
                        {
                            try
                            {
                                // Unsubscribing first keeps the Closed event raised by Abort from
                                // re-entering Close through OnClosedOrFaulted.
                                ic.Closed -= OnClosedOrFaulted;
                                ic.Faulted -= OnClosedOrFaulted;
                                ic.Abort();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception aborting client for endpoint {0} was {1}", m_address, e.Message);
                            }

                            try
                            {
                                m_factory.Abort();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception aborting factory for endpoint {0} was {1}", m_address, e.Message);
                            }
                        }
                        else if (ic.State != System.ServiceModel.CommunicationState.Closed)
                        {
                            try
                            {
                                ic.Closed -= OnClosedOrFaulted;
                                ic.Faulted -= OnClosedOrFaulted;

                                // Only an Opened channel is closed gracefully, waiting up to 5
                                // seconds; a Created, Opening or Closing channel is aborted.
                                if (ic.State == System.ServiceModel.CommunicationState.Opened)
                                {
                                    ic.Close(new System.TimeSpan(0, 0, 5));
                                }
                                else
                                {
                                    ic.Abort();
                                }
                            }
                            catch (System.ServiceModel.CommunicationObjectFaultedException e)
                            {
                                if (Trace.Switch.ShouldTrace(TraceEventType.Information))
                                {
                                    Trace.TraceEvent(TraceEventType.Information, 0, "Close: Got a CommunicationObjectFaultedException closing client: {0}", e);
                                }
                                // Each failure of the graceful close falls back to Abort, so the
                                // channel is released anyway.
                                ic.Abort();
                            }
                            catch (System.TimeoutException e)
                            {
                                if (Trace.Switch.ShouldTrace(TraceEventType.Information))
                                {
                                    Trace.TraceEvent(TraceEventType.Information, 0, "Close: Got a TimeoutException closing client: {0}", e);
                                }
                                ic.Abort();
                            }
                            catch (System.ServiceModel.CommunicationException e)
                            {
                                if (Trace.Switch.ShouldTrace(TraceEventType.Information))
                                {
                                    Trace.TraceEvent(TraceEventType.Information, 0, "Close: Got a CommunicationException closing client: {0}", e);
                                }
                                ic.Abort();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception closing client for endpoint {0} was {1}", m_address, e.Message);
                                ic.Abort();
                            }
                            try
                            {
                                // The factory is closed after its channel; if that fails, it is
                                // aborted.
                                m_factory.Close();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception closing factory for endpoint {0} was {1}", m_address, e.Message);
                                m_factory.Abort();
                            }
                        }
                        else
                        {
                            // Reached when the channel is already Closed, e.g. when this Close
                            // runs from the Closed event; only the handlers are detached.
                            Trace.TraceEvent(TraceEventType.Error, 0, "Close: Client was already closed!");
                            ic.Closed -= OnClosedOrFaulted;
                            ic.Faulted -= OnClosedOrFaulted;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception during close for endpoint {0} was {1}", m_address, e);
                    }
                    finally
                    {
                        // Cleared even when teardown threw, so later calls and ConnectedOk see no
                        // channel.
                        m_client = null;
                        m_factory = null;
                    }
                }
            }
            // A timer callback that is already running still reaches its finally block, finds the
            // field null and doesn't re-arm.
            lock (m_timerLock)
            {
                if (m_keepAliveTimer != null)
                {
                    m_keepAliveTimer.Dispose();
                    m_keepAliveTimer = null;
                }
            }

            lock (m_localClientHandleCreationMutex)
            {
                if (m_registered)
                {
                    NetworkClientManager.Instance.RemoveClient(this);
                    m_registered = false;
                }
            }
        }
        /// <summary>
        /// m_disposed is set whether or not disposing is true, so a later Dispose(true) will not
        /// call Close.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            m_disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public override void Show(string preamble)
        {
            // Prints the channel state, or Null Client when there is no channel, then the base
            // details with an extra indent.
            Console.WriteLine("{0}  State {1}", preamble, (m_client as System.ServiceModel.IClientChannel) == null ? "Null Client" : (m_client as System.ServiceModel.IClientChannel).State.ToString());
            base.Show("  " + preamble);
        }
        public override string ToString()
        {
            return base.ToString() + "State=" + ((m_client as System.ServiceModel.IClientChannel) == null ? "Null Client" : (m_client as System.ServiceModel.IClientChannel).State.ToString());
        }
    }
}
