/*
 * Keeps one client connection to a network component alive from a background timer. The
 * constructor registers the object in ConnectedClientList and subscribes to disconnect,
 * endpoint-change and IP-change notifications. It then starts a one-shot timer that runs
 * WatchConnection, first after 10 s and then 2 s after each run ends. Each run raises
 * ConnectionStateHasChanged when Connected() differs from the last reported value. It then
 * connects or closes according to shouldConnect, which StartConnecting and StopConnecting set.
 * Reconnect raises PrepareForDisconnect, stops, then starts again. m_managedClient and currentUri
 * are guarded by lock(this), which the accessor classes also take.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using PRIRORA.NetworkClientManagerLib;
using NetworkConnectedClientManager;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    public abstract class ConnectedManagedClient
    {
        #region Constructors and factory methods

        protected ConnectedManagedClient(NetworkComponentType connectToComponent, string serviceType, bool authenticate, params Binding[] bindings)
        {
            // Registering here makes the client visible to the "Network ConnectedClients Show"
            // command as soon as it exists.
            ConnectedClientList.Instance.AddClient( this );
            targetComponent = connectToComponent;
            serviceTypeName = serviceType;
            useAuthentication = authenticate;
            // bindingList stays null only when a caller explicitly passes null for the params
            // array.
            if (bindings != null) { bindingList = bindings.ToList() ; }
            NetworkConnectionManagerLib.NetworkConnectionManager.Instance.DisconnectFromComponent += OnDisconnectFromComponent;
            NetworkConnectionManagerLib.NetworkConnectionManager.Instance.ComponentEndpointChanged += OnComponentEndpointChanged;
            Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress( OnIpAddressChanged );
            // The period is Timeout.Infinite, so the timer fires once. WatchConnection re-arms it
            // in its finally block, which makes the 2 s gap run from the end of one pass to the
            // start of the next.
            watchTimer = new Timer(WatchConnection, null, InitialWatchDelayMs, Timeout.Infinite);
        }
        #endregion Constructors and factory methods

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ConnectedManagedClient", SourceLevels.Warning);

        /// <summary>
        /// Upper bound on how long StopConnecting blocks its caller waiting for Connected() to turn
        /// false.
        /// </summary>
        const int StopConnectingTimeoutMs = 4000;
        const int InitialWatchDelayMs = 10000;
        const int WatchIntervalMs = 2000;

        readonly NetworkComponentType targetComponent;
        protected ManagedClient m_managedClient;
        readonly string serviceTypeName;
        readonly bool useAuthentication;
        readonly List<Binding> bindingList;

        Uri currentUri;
        bool shouldConnect;
        readonly Timer watchTimer;
        bool watchInProgress;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateHasChanged;
        public event EventHandler PrepareForDisconnect;

        /// <summary>
        /// hasFaulted is set by OnHasFaultedOrClosed and reported once in the next state-change
        /// event, then cleared. lastConnected holds the connection state last reported to
        /// subscribers.
        /// </summary>
        bool hasFaulted,
             lastConnected;

        /// <summary>
        /// Both counters are diagnostics, printed by Show.
        /// </summary>
        int clientLockCount;
        protected int m_clientCount;

        /// <summary>
        /// When set, it is installed as the current context only while CreateClient runs, on the
        /// timer thread.
        /// </summary>
        public SynchronizationContext SynchronizationContextForClient { get; set; }

        /// <summary>
        /// Gets the endpoint we are currently connected to, or "" if we are disconnected.
        /// </summary>
        public string CurrentEndpoint
        {
            get
            {
                return currentUri == null ? "" : currentUri.AbsoluteUri;
            }
        }

        public bool LocalUri
        {
            get
            {
                // currentUri is copied once so the null check and the scheme check see the same
                // value.
                Uri uri = currentUri;

                if (uri != null)
                {
                    // Only a non-net.pipe scheme gives false. A net.pipe URI gives true, and so
                    // does a missing URI after logging an error.
                    if (uri.Scheme != Uri.UriSchemeNetPipe) { return false; }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "LocalUri: Asked if URI was local but there was no URI!");
                }
                return true;  //just say it's local and carry with it - will just fail subsequently
            }
        }

        public object ClientLock
        {
            get { 
                // This throws NullReferenceException if m_managedClient is null. Accessors avoid
                // that by checking Connected() under lock(this) first, and Monitor allows the same
                // thread to take this lock again here.
                lock (this)
                {
                    ++clientLockCount;
                    return m_managedClient.ClientLock; 
                }
            }
        }

        private void OnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            Uri uri = currentUri;

            // If the IP address changes while connected over TCP, drop the connection and reconnect.
            if (uri != null && uri.Scheme == Uri.UriSchemeNetTcp)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "OnIpAddressChanged: IP address changed from {0} to {1}", e.OldIpAddress, e.NewIpAddress);
                // Reconnect blocks this notification's thread for up to StopConnectingTimeoutMs.
                Reconnect();
            }
        }

        public void StartConnecting()
        {
            // This only sets the flag. The connection is made by the next timer pass, up to 10 s
            // after construction or 2 s after the last pass.
            shouldConnect = true;
        }

        public void StopConnecting()
        {
            try
            {
                // Remember what we were asked to do.
                shouldConnect = false;
                // Request to be reconfigured as soon as we can to get the connection closed.
                watchTimer.Change(10, Timeout.Infinite);
                // Also wait here until it has been disconnected.
                int now = Environment.TickCount;
                while (Connected())
                {
                    // unchecked subtraction survives TickCount wrapping. For example, now =
                    // int.MaxValue - 100 and a later TickCount of int.MinValue + 900 give 1001 ms.
                    if (unchecked(Environment.TickCount - now) > StopConnectingTimeoutMs)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "StopConnecting: Timed out waiting for connection to close.");
                        break;
                    }
                    // Polling every 100 ms means about 40 checks before the 4000 ms limit.
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "StopConnecting: Got exception: {0}", ex);
            }
        }

        void Reconnect()
        {
            // Subscribers are warned before the connection drops. StartConnecting then lets the
            // next pass fetch a fresh endpoint and connect.
            RaisePrepareForDisconnect();
            StopConnecting();
            StartConnecting();
        }

        private void OnDisconnectFromComponent(object sender, DisconnectFromComponentEventArgs e)
        {
            // The same notification is delivered to every instance, so each one reacts only to its
            // own component.
            if (e.Component == targetComponent)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "OnDisconnectFromComponent: We should disconnect from component {0} because we were asked to.", e.Component);
                Reconnect();
            }
        }

        private void OnComponentEndpointChanged(object sender, ComponentEndpointChangedEventArgs e)
        {
            if (e.Component == targetComponent)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "OnComponentEndpointChanged: Endpoint for {0} changed so we disconnect and reconnect.", e.Component);
                Reconnect();
            }
        }

        void RaisePrepareForDisconnect()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: RaisePrepareForDisconnect", GetType());
            // The event is raised synchronously on whatever thread triggered the reconnect.
            if (PrepareForDisconnect != null) PrepareForDisconnect(this, new EventArgs());
        }

        void RaiseConnectionStateHasChangedIfChanged()
        {
            // This is called outside lock(this), so it runs on the timer thread with no client
            // lock held while handlers execute.
            bool connected = Connected();

            if (WatchConnectedDebugMessages)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("RaiseConnectionStateHasChangedIfChanged: Connected {0} Last connected {1}", connected, lastConnected));
            }

            if (connected != lastConnected)
            {
                // Example: the client faults, OnHasFaultedOrClosed sets hasFaulted and nulls the
                // client, and this pass sees false after true. It raises (Connected false, Faulted
                // true) and then clears hasFaulted, so a later reconnection reports Faulted false.
                lastConnected = connected;
                s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: RaiseConnectionStateHasChanged: Now {1}", GetType(), (connected ? "Connected" : "Disconnected"));
                ConnectionStateChangedEventArgs args = new ConnectionStateChangedEventArgs(connected, hasFaulted);

                if (WatchConnectedDebugMessages)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("RaiseConnectionStateHasChangedIfChanged: CALLBACK with [{0}]", args));
                }
                if (ConnectionStateHasChanged != null) ConnectionStateHasChanged(this, args);
                hasFaulted = false;
            }
        }

        public bool Connected()
        {
            // With no client this returns false, otherwise it returns the client's own
            // ConnectedOk.
            lock (this) { return m_managedClient != null && m_managedClient.ConnectedOk; }
        }

        public bool WatchConnectedDebugMessages { get; set; }

        void WatchConnection(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("WatchConnection");

                // The flag rejects a pass that starts while another is still running, such as the
                // 10 ms pass requested by StopConnecting.
                if (!watchInProgress)
                {
                    watchInProgress = true;

                    if (WatchConnectedDebugMessages)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "WatchConnection: Watch connection running...");
                    }
                    RaiseConnectionStateHasChangedIfChanged();

                    if (shouldConnect)
                    {
                        CheckConnectedOrTryToConnect();
                    }
                    else
                    {
                        CheckDisconnectedOrTryToDisconnect();
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "WatchConnection: Watch connection was already in progress.");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "WatchConnection: Exception: {0}", ex);
            }
            finally
            {
                watchInProgress = false;
                // Re-arming in finally keeps the watch loop alive after an exception.
                watchTimer.Change(WatchIntervalMs, Timeout.Infinite);
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// The authenticated or plain lookup is chosen by the constructor flag. A null result means
        /// no endpoint is known, so no client is created and the next pass tries again.
        /// </summary>
        private Uri GetEndpoint()
        {
            Uri uri;

            if (useAuthentication)
            {
                uri = NetworkConnectionManagerLib.NetworkConnectionManager.Instance.GetAuthenticatedEndpointForComponentAndService( targetComponent, serviceTypeName );
            }
            else
            {
                uri = NetworkConnectionManagerLib.NetworkConnectionManager.Instance.GetEndpointForComponentAndService(targetComponent, serviceTypeName);
            }

            return uri;
        }

        void CheckConnectedOrTryToConnect()
        {
            lock (this)
            {
                try
                {
                    // Monitor is re-entrant, so Connected() can take lock(this) again here.
                    if ( Connected() ) return;

                    // A client that exists but is not connected is closed and discarded before a
                    // new one is built.
                    if (m_managedClient != null)
                    {
                        try
                        {
                            m_managedClient.Close();
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "CheckConnectedOrTryToConnect: Exception closing client which was not OK to connect: {0}", ex);
                        }
                        m_managedClient = null;
                    }

                    // The endpoint is fetched on every attempt, so endpoint changes are picked up
                    // without restarting.
                    currentUri = GetEndpoint();

                    if (currentUri != null)
                    {
                        // Set the synchronization context appropriately if needed - this is used by managed client to determine the thread the callback methods
                        // should execute on. Client creation needs it to be correct, then it can and should be cleared, but since the callback methods are not
                        // called on this constructing thread this is not a problem.
                        SynchronizationContext restoreContext = null;
                        bool contextSwapped = false;

                        if (SynchronizationContextForClient != null)
                        {
                            restoreContext = SynchronizationContext.Current;
                            contextSwapped = true;
                            SynchronizationContext.SetSynchronizationContext(SynchronizationContextForClient);
                        }

                        try
                        {
                            // CreateClient is called under lock(this). Subclasses receive a copy
                            // of the bindings.
                            m_managedClient = CreateClient(currentUri, bindingList.ToArray());

                            // A client that failed to connect is closed and dropped.
                            if (m_managedClient.ConnectedOk)
                            {
                                // Only a connected client is kept and watched for faults.
                                m_managedClient.HasFaultedOrClosed += OnHasFaultedOrClosed;
                            }
                            else
                            {
                                m_managedClient.Close();
                                m_managedClient = null;
                            }
                        }
                        finally
                        {
                            if (contextSwapped)
                            {
                                // The thread's previous context is restored even if CreateClient
                                // throws.
                                SynchronizationContext.SetSynchronizationContext(restoreContext);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Clearing currentUri makes CurrentEndpoint read "" until the next successful
                    // attempt.
                    currentUri = null;
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CheckConnectedOrTryToConnect: Exception creating client: {0}", ex);
                    if (m_managedClient != null)
                    {
                        try
                        {
                            m_managedClient.Close();
                        }
                        catch (Exception ex2)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "CheckConnectedOrTryToConnect: Exception closing client after error creating: {0}", ex2);
                        }
                        finally
                        {
                            m_managedClient = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This may run on a thread owned by the client. It marks a fault and drops the client, so
        /// Connected() returns false, the next pass reports the change and, if shouldConnect is
        /// set, builds a new client.
        /// </summary>
        private void OnHasFaultedOrClosed(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    hasFaulted = true;
                    if (m_managedClient != null)
                    {
                        m_managedClient.HasFaultedOrClosed -= OnHasFaultedOrClosed;
                    }
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "OnHasFaultedOrClosed: Exception unsubscribing from client event: {0}", ex);
                }
                m_managedClient = null;
            }
        }

        void CheckDisconnectedOrTryToDisconnect()
        {
            lock(this)
            {
                if (m_managedClient == null) return;

                try
                {
                    // Unsubscribing first means that if Close raises HasFaultedOrClosed, the
                    // handler does not mark this deliberate close as a fault.
                    m_managedClient.HasFaultedOrClosed -= OnHasFaultedOrClosed;
                    m_managedClient.Close();
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CheckDisconnectedOrTryToDisconnect: Exception when disconnecting: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Called under lock(this), with SynchronizationContextForClient installed if set. The
        /// returned client's ConnectedOk decides whether it is kept or closed.
        /// </summary>
        protected abstract ManagedClient CreateClient(Uri address, IEnumerable<Binding> bindings);

        public void Show(string preamble)
        {
            Console.WriteLine("{0}Connect to component {1}", preamble, targetComponent);
            Console.WriteLine("{0}Service type {1}", preamble, serviceTypeName);
            Console.WriteLine("{0}Authenticate {1}", preamble, useAuthentication);

            Console.WriteLine("{0}Connect {1}", preamble, shouldConnect);
            Console.WriteLine("{0}Current URI {1}", preamble, currentUri);

            if (currentUri != null)
            {
                Console.WriteLine("{0}Local URI {1}", preamble, LocalUri);
            }

            Console.WriteLine("{0}Connected {1}", preamble, Connected());

            Console.WriteLine("{0}Client lock asked for {1} times.", preamble, clientLockCount);
            Console.WriteLine("{0}Client has been asked for {1} times.", preamble, m_clientCount);

            Console.WriteLine("{0}Managed client:", preamble);
            // A local copy is used so a concurrent fault handler nulling the field cannot cause a
            // NullReferenceException between the check and the call.
            var client = m_managedClient;
            if (client != null)
            {
                client.Show(preamble + "  ");
            }
            else
            {
                Console.WriteLine("{0}  NULL!", preamble);
            }
        }
    }
}
