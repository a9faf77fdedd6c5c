using PRIRORA.CmdInterp;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>
    /// Meant to be used through the static Instance, although the constructor is public. Each
    /// construction registers the console commands again and subscribes again to authentication
    /// disconnect requests, so a second instance repeats those side effects.
    /// </summary>
    public class NetworkConnectionManager
    {
        #region Private Data

        /// <summary>
        /// Sentinel stored in m_machines to mark a component as deliberately unreachable.
        /// ResolveEndpoint returns null for it, and the setters never pass it to CloseConnection as
        /// a previous address.
        /// </summary>
        private const string NO_MACHINE = "Blank IP Address";

        /// <summary>
        /// Records where a network-group resolve entry came from, for display by
        /// ShowNetworkGrouped. NetworkGroup entries are loaded in the constructor, and Local
        /// entries are added by SetResolveComponentUsingNetworkGroup.
        /// </summary>
        private enum InfoSource
        {
            Local = 0,
            NetworkGroup = 1,
        }

        /// <summary>
        /// Fixed component-to-IP assignments. ResolveEndpoint checks these before m_machines, so a
        /// permanent entry hides any address set later through SetMachineIpAddressForComponentType.
        /// Nothing in this class removes entries.
        /// </summary>
        private readonly Dictionary<NetworkComponentType, string> m_permanentMachines;
        /// <summary>
        /// Changeable component-to-IP assignments, which may hold NO_MACHINE. Every change goes
        /// through the setters, which raise ComponentEndpointChanged and notify subscribers.
        /// </summary>
        private readonly Dictionary<NetworkComponentType, string> m_machines;
        /// <summary>
        /// Maps a component to the component that must be asked for its endpoint. The values are
        /// nullable, but SetEndpointMaster only stores non-null values.
        /// </summary>
        private readonly Dictionary<NetworkComponentType, NetworkComponentType?> m_masters;

        /// <summary>
        /// Immutable record of how a component may be found through the network group: the machine
        /// ranks to search, an optional network index, and where the entry came from.
        /// </summary>
        private class NetworkGroupResolve
        {
            private readonly HashSet<MachineRank> m_machineRanks;
            /// <summary>
            /// Null for locally registered entries. It is passed as is to FindGroupedEndpoint and
            /// shown as "Any" by ShowNetworkGrouped.
            /// </summary>
            private readonly int? m_networkIndex;
            private readonly NetworkConnectionManager.InfoSource m_infoSource;

            public NetworkGroupResolve(HashSet<MachineRank> machineRanks, int? networkIndex, NetworkConnectionManager.InfoSource infoSource)
            {
                this.m_machineRanks = machineRanks;
                this.m_networkIndex = networkIndex;
                this.m_infoSource = infoSource;
            }

            public HashSet<MachineRank> MachineRanks
            {
                get
                {
                    return this.m_machineRanks;
                }
            }

            public int? NetworkIndex
            {
                get
                {
                    return this.m_networkIndex;
                }
            }

            public NetworkConnectionManager.InfoSource ResolveInfoSource
            {
                get
                {
                    return this.m_infoSource;
                }
            }
        }
        /// <summary>
        /// The last resort in ResolveEndpoint. It is consulted only when no master, machine or
        /// local endpoint applies.
        /// </summary>
        private readonly Dictionary<NetworkComponentType, NetworkConnectionManager.NetworkGroupResolve> m_networkGroupResolves;

        /// <summary>
        /// One cached duplex connection per component, used to talk to masters. Entries are
        /// replaced when they are no longer ConnectedOk. All access happens under a lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<NetworkComponentType, DuplexManagedClient<IConnectionService, IConnectionServiceCallback>> m_clients;

        /// <summary>
        /// Callback contexts of components that called StoreSubsciber. Endpoint and surface ID
        /// changes are pushed to each stored context.
        /// </summary>
        private readonly OperationContextManager<NetworkComponentType, IConnectionServiceCallback> m_subscribers;

        /// <summary>
        /// Together with m_connectionIndex, this forms the local surface ID when no surface ID
        /// master is set. A null index means there is no local surface ID.
        /// </summary>
        private ConnectivityMode m_connectivityMode;
        private int? m_connectionIndex;
        /// <summary>
        /// When set, GetSurfaceId asks this component and ignores the local mode and index. Only
        /// notifications from this component trigger SurfaceIdChanged.
        /// </summary>
        private NetworkComponentType? m_surfaceIdMaster;
        /// <summary>
        /// Cache of the master's answer. m_surfaceIdFromSurfaceIdMasterValid tells a cached null
        /// (the master answered with no ID) apart from no cached answer at all.
        /// </summary>
        private SurfaceId? m_surfaceIdFromSurfaceIdMaster;
        private bool m_surfaceIdFromSurfaceIdMasterValid;
        private readonly object m_surfaceIdFromSurfaceIdMasterLock;
        /// <summary>
        /// Tail of the chain of notification tasks. Each new master notification is appended so
        /// that they are handled one at a time in arrival order.
        /// </summary>
        private Task m_surfaceIdChangedTask;
        /// <summary>
        /// True while a GetSurfaceId-started retry timer is pending, so that repeated null results
        /// do not start more timers.
        /// </summary>
        private bool m_surfaceIdCallbackRegistered;
        private readonly object m_surfaceIdCallbackLock;
        private readonly object m_informSubscribersLock;
        /// <summary>
        /// True between scheduling a delayed subscriber broadcast and that broadcast's callback
        /// running. Calls in between are merged into that single broadcast.
        /// </summary>
        private bool m_informSubscribersPending;

        #endregion

        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; with its default constructor builds the instance with the public
        /// parameterless constructor on first access to Instance, in a thread-safe way.
        /// </summary>
        private static readonly Lazy<NetworkConnectionManager> s_instance = new Lazy<NetworkConnectionManager>();

        #endregion

        #region Trace

        /// <summary>
        /// Only Warning and more severe events pass by default, so the many Information and Verbose
        /// traces are silent unless the level is raised elsewhere.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkConnectionManager", SourceLevels.Warning);

        #endregion

        #region Construction/Initialization

        /// <summary>
        /// Besides creating the collections, this registers console commands, hooks
        /// PleaseDisconnect, and loads network-group resolve data. So the first use of Instance has
        /// side effects in other singletons.
        /// </summary>
        public NetworkConnectionManager()
        {
            this.m_permanentMachines = new Dictionary<NetworkComponentType, string>();
            this.m_machines = new Dictionary<NetworkComponentType, string>();
            this.m_masters = new Dictionary<NetworkComponentType, NetworkComponentType?>();
            this.m_networkGroupResolves = new Dictionary<NetworkComponentType, NetworkConnectionManager.NetworkGroupResolve>();
            this.m_clients = new Dictionary<NetworkComponentType, DuplexManagedClient<IConnectionService, IConnectionServiceCallback>>();
            this.m_subscribers = new OperationContextManager<NetworkComponentType, IConnectionServiceCallback>();
            // Starting from the default internal ID lets GetSurfaceId return a local value before
            // anything calls SetConnectivityMode or SetConnectionIndex, as long as no master is
            // set.
            this.m_connectivityMode = SurfaceId.DefaultInternalId.ConnectivityMode;
            this.m_connectionIndex = new int?((int)SurfaceId.DefaultInternalId.ConnectionIndex);
            this.m_surfaceIdFromSurfaceIdMasterLock = new object();
            this.m_surfaceIdCallbackLock = new object();
            this.m_informSubscribersLock = new object();
            RegisterCommands();
            // Monitor for disconnection requests
            NetworkAuthenticationClient.Instance.PleaseDisconnect += OnDisconnect;
            // Get the resolve data from the network group
            IReadOnlyList<NetworkGroupManager.ResolveData> resolveData = NetworkGroupManager.Instance.GetResolveData();
            // If GetResolveData returns null, the component starts with no network-group entries;
            // only later local registrations can add them.
            if (resolveData != null)
            {
                foreach (NetworkGroupManager.ResolveData data in resolveData)
                {
                    // Dictionary.Add throws if the resolve data lists the same component type
                    // twice, which would make the constructor, and so Instance, fail.
                    this.m_networkGroupResolves.Add(data.NetworkComponentType, new NetworkConnectionManager.NetworkGroupResolve(data.MachineRanks, new int?(data.NetworkIndex), NetworkConnectionManager.InfoSource.NetworkGroup));
                }
            }
        }

        #endregion

        #region Subscription

        private EventHandler<DisconnectFromComponentEventArgs> m_disconnectFromComponent;
        /// <summary>
        /// Add and remove use a lock-free loop. Delegate.Combine or Remove builds a new delegate
        /// from a snapshot, and Interlocked.CompareExchange stores it only if the field still holds
        /// that snapshot. Otherwise the loop retries with the value another thread stored
        /// meanwhile.
        /// </summary>
        public event EventHandler<DisconnectFromComponentEventArgs> DisconnectFromComponent
        {
            add
            {
                EventHandler<DisconnectFromComponentEventArgs> eventHandler = this.m_disconnectFromComponent;
                EventHandler<DisconnectFromComponentEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<DisconnectFromComponentEventArgs> value2 = (EventHandler<DisconnectFromComponentEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DisconnectFromComponentEventArgs>>(ref this.m_disconnectFromComponent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<DisconnectFromComponentEventArgs> eventHandler = this.m_disconnectFromComponent;
                EventHandler<DisconnectFromComponentEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<DisconnectFromComponentEventArgs> value2 = (EventHandler<DisconnectFromComponentEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DisconnectFromComponentEventArgs>>(ref this.m_disconnectFromComponent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private EventHandler<ComponentEndpointChangedEventArgs> m_componentEndpointChanged;
        /// <summary>
        /// Raised on a pool thread after local machine assignments change, and after a master
        /// reports a change for a component it serves. Handlers must not rely on running on the
        /// caller's thread.
        /// </summary>
        public event EventHandler<ComponentEndpointChangedEventArgs> ComponentEndpointChanged
        {
            add
            {
                EventHandler<ComponentEndpointChangedEventArgs> eventHandler = this.m_componentEndpointChanged;
                EventHandler<ComponentEndpointChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ComponentEndpointChangedEventArgs> value2 = (EventHandler<ComponentEndpointChangedEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<ComponentEndpointChangedEventArgs>>(ref this.m_componentEndpointChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<ComponentEndpointChangedEventArgs> eventHandler = this.m_componentEndpointChanged;
                EventHandler<ComponentEndpointChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ComponentEndpointChangedEventArgs> value2 = (EventHandler<ComponentEndpointChangedEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<ComponentEndpointChangedEventArgs>>(ref this.m_componentEndpointChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private EventHandler m_surfaceIdChanged;
        /// <summary>
        /// Unlike the other two events, this one is raised synchronously on the thread that caused
        /// the change: a setter caller, a notification task or a timer callback.
        /// </summary>
        public event EventHandler SurfaceIdChanged
        {
            add
            {
                EventHandler eventHandler = this.m_surfaceIdChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_surfaceIdChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this.m_surfaceIdChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_surfaceIdChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Handlers run inline, so an exception from a handler reaches the caller. In
        /// SetConnectivityMode, SetConnectionIndex and ClearSurfaceId that exception happens before
        /// InformSubscribersOfSurfaceIdChange runs.
        /// </summary>
        private void RaiseSurfaceIdChanged()
        {
            if (this.m_surfaceIdChanged != null)
            {
                this.m_surfaceIdChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Forces creation, and so the constructor's side effects, on first access.
        /// </summary>
        public static NetworkConnectionManager Instance
        {
            get
            {
                return s_instance.Value;
            }
        }

        /// <summary>
        /// Hosts ConnectionService per session. A pipe endpoint is always offered, and TCP is added
        /// only on request, so other machines can reach this process only when provideTcpEndpoint
        /// is true.
        /// </summary>
        public void StartConnectionService(bool provideTcpEndpoint = false)
        {
            List<string> list = new List<string>
            {
                "net.pipe"
            };
            if (provideTcpEndpoint)
            {
                list.Add("net.tcp");
            }
            new PerSessionManagedService(typeof(ConnectionService), typeof(IConnectionService), list).OpenService();
        }

        /// <summary>
        /// The first registration for a component wins, including entries loaded from the network
        /// group in the constructor. A later call with other ranks is ignored without notice.
        /// </summary>
        public void SetResolveComponentUsingNetworkGroup(NetworkComponentType componentType, params MachineRank[] machineRanks)
        {
            lock (this.m_networkGroupResolves)
            {
                if (!this.m_networkGroupResolves.ContainsKey(componentType))
                {
                    this.m_networkGroupResolves.Add(componentType, new NetworkConnectionManager.NetworkGroupResolve(new HashSet<MachineRank>(machineRanks), null, NetworkConnectionManager.InfoSource.Local));
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws for a component that already has a master, so the master for a
        /// component can be set only once.
        /// </summary>
        public void SetEndpointMaster(NetworkComponentType componentType, NetworkComponentType master)
        {
            lock (this.m_masters)
            {
                this.m_masters.Add(componentType, new NetworkComponentType?(master));
            }
        }

        /// <summary>
        /// Throws for a component that already has a permanent address. Permanent addresses are
        /// neither raised as changes nor sent to subscribers.
        /// </summary>
        public void SetPermanentMachineIpAddressForComponentType(NetworkComponentType componentType, string machineIpAddress)
        {
            lock (this.m_permanentMachines)
            {
                this.m_permanentMachines.Add(componentType, machineIpAddress);
            }
        }

        /// <summary>
        /// A null address removes the assignment, and any other value replaces it. The dictionary
        /// changes under the lock, but event raising, subscriber callbacks and closing the old
        /// connection happen after it is released.
        /// </summary>
        public void SetMachineIpAddressForComponentType(NetworkComponentType componentType, string machineIpAddress)
        {
            string text = null;
            lock (this.m_machines)
            {
                if (this.m_machines.ContainsKey(componentType))
                {
                    text = this.m_machines[componentType];
                    this.m_machines.Remove(componentType);
                }
                if (machineIpAddress != null)
                {
                    this.m_machines.Add(componentType, machineIpAddress);
                }
            }
            // Both notifications are fire-and-forget tasks, so they may run after this method
            // returns and after the old connection is closed.
            RaiseComponentEndpointChanged(componentType);
            InformSubscribersOfComponentEndpointChange(componentType);
            // The old address is compared only with null and NO_MACHINE, so setting the same
            // address again still closes the connection to that address.
            if (text != null && text != NO_MACHINE)
            {
                NetworkAuthenticationClient.Instance.CloseConnection(text, componentType.ToString());
            }
        }

        /// <summary>
        /// Runs the callback on a pool thread so that a slow or dead subscriber does not block the
        /// caller. Failures are traced and otherwise ignored, and the subscriber's context stays
        /// stored.
        /// </summary>
        private void InformSubscriberOfComponentEndpointChangeAsync(OperationContext context, NetworkComponentType subscriber, NetworkComponentType changedComponent)
        {
            Task.Run(delegate ()
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("InformSubscriberOfComponentEndpointChangeAsync");
                    // Sends this process's own component type as the caller, so the receiver can
                    // check in EndpointForComponentChangedNotification whether the caller is its
                    // master for changedComponent.
                    context.GetCallbackChannel<IConnectionServiceCallback>().EndpointForComponentChanged(NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString(), changedComponent.ToString());
                }
                catch (Exception ex)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "InformSubscribersOfComponentEndpointChange: Call back to subscriber {0} failed with {1}", new object[]
                    {
                        subscriber,
                        ex
                    });
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Uses the snapshot that GetOperationContexts returns and starts one task per subscriber.
        /// </summary>
        private void InformSubscribersOfComponentEndpointChange(NetworkComponentType changedComponent)
        {
            foreach (KeyValuePair<NetworkComponentType, OperationContext> current in this.m_subscribers.GetOperationContexts())
            {
                InformSubscriberOfComponentEndpointChangeAsync(current.Value, current.Key, changedComponent);
            }
        }

        /// <summary>
        /// Like SetMachineIpAddressForComponentType with a null address: the component falls back
        /// to local and network-group resolution.
        /// </summary>
        public void ClearMachineIpAddressForComponentType(NetworkComponentType componentType)
        {
            string text = null;
            lock (this.m_machines)
            {
                if (this.m_machines.ContainsKey(componentType))
                {
                    text = this.m_machines[componentType];
                    this.m_machines.Remove(componentType);
                }
            }
            RaiseComponentEndpointChanged(componentType);
            InformSubscribersOfComponentEndpointChange(componentType);
            if (text != null && text != NO_MACHINE)
            {
                NetworkAuthenticationClient.Instance.CloseConnection(text, componentType.ToString());
            }
        }

        /// <summary>
        /// Stores NO_MACHINE, so ResolveEndpoint stops at this entry and returns null instead of
        /// falling back to local or grouped endpoints.
        /// </summary>
        public void SetNoMachineMachineForComponentType(NetworkComponentType componentType)
        {
            string text = null;
            lock (this.m_machines)
            {
                if (this.m_machines.ContainsKey(componentType))
                {
                    text = this.m_machines[componentType];
                    this.m_machines.Remove(componentType);
                }
                this.m_machines.Add(componentType, NO_MACHINE);
            }
            RaiseComponentEndpointChanged(componentType);
            InformSubscribersOfComponentEndpointChange(componentType);
            if (text != null && text != NO_MACHINE)
            {
                NetworkAuthenticationClient.Instance.CloseConnection(text, componentType.ToString());
            }
        }

        /// <summary>
        /// Returns the cached client while it reports ConnectedOk. Otherwise it drops and closes
        /// the old client, resolves the component's IConnectionService endpoint, connects, and
        /// subscribes this process. The whole sequence runs under the m_clients lock, so concurrent
        /// callers for any component wait for each other's connection attempts.
        /// </summary>
        private DuplexManagedClient<IConnectionService, IConnectionServiceCallback> GetCommunicationClientForComponent(NetworkComponentType componentType)
        {
            lock (this.m_clients)
            {
                DuplexManagedClient<IConnectionService, IConnectionServiceCallback> duplexManagedClient;
                if (this.m_clients.TryGetValue(componentType, out duplexManagedClient))
                {
                    if (duplexManagedClient.ConnectedOk)
                    {
                        return duplexManagedClient;
                    }
                    // The entry is removed before Close so that a failing Close cannot leave a
                    // faulted client in the cache.
                    this.m_clients.Remove(componentType);
                    try
                    {
                        duplexManagedClient.Close();
                    }
                    catch (Exception ex)
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "GetCommunicationClientForComponent: Exception closing faulty client found in clients: {0}", new object[]
                        {
                            ex
                        });
                    }
                }
                // The lookup goes through ResolveEndpoint, which may itself call this method again
                // if this component has a master. That works because Monitor locks are re-entrant
                // on the same thread.
                Uri uri = GetEndpointForComponentAndService(componentType, typeof(IConnectionService).ToString(), null);
                if (uri != null)
                {
                    // Each client gets its own ConnectionServiceCallback, so the remote side can
                    // call back into this process on the duplex channel.
                    duplexManagedClient = new DuplexManagedClient<IConnectionService, IConnectionServiceCallback>(new ConnectionServiceCallback(), uri, null, new System.ServiceModel.Channels.Binding[0]);
                    if (duplexManagedClient.ConnectedOk)
                    {
                        lock (duplexManagedClient.ClientLock)
                        {
                            // Subscribing with this process's component type makes the remote side
                            // store our callback context, which is how its change notifications
                            // reach us.
                            duplexManagedClient.Client.Subscribe(NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                        }
                        this.m_clients.Add(componentType, duplexManagedClient);
                        return duplexManagedClient;
                    }
                    // A client that failed to connect is closed and dropped.
                    duplexManagedClient.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the master, over the duplex client, for the endpoint of componentType, and returns
        /// null on every failure path. The master may resolve through its own sources and
        /// authenticate for us. It is given this process's component type as the caller.
        /// </summary>
        private Uri ContactMasterAndGetEndpoint(NetworkComponentType master, NetworkComponentType componentType, string serviceType, bool authenticate)
        {
            try
            {
                DuplexManagedClient<IConnectionService, IConnectionServiceCallback> duplexManagedClient = GetCommunicationClientForComponent(master);
                if (duplexManagedClient != null)
                {
                    if (duplexManagedClient.ConnectedOk)
                    {
                        try
                        {
                            lock (duplexManagedClient.ClientLock)
                            {
                                string text = duplexManagedClient.Client.GetEndpointForComponentAndService(NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString(), componentType.ToString(), serviceType, authenticate);
                                // A null string from the master means it found no endpoint. A
                                // malformed string throws in the Uri constructor and is caught
                                // below as a failure.
                                return (text != null) ? new Uri(text) : null;
                            }
                        }
                        catch (Exception ex)
                        {
                            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("ContactMasterAndGetEndpoint [{0}, {1}, {2}, {3}]: Exception getting endpoint: {4}", new object[]
                            {
                                master,
                                componentType,
                                serviceType,
                                authenticate,
                                ex
                            }), new object[0]);
                        }
                    }
                    else
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("ContactMasterAndGetEndpoint [{0}, {1}, {2}, {3}]: Failed to connect!", new object[]
                        {
                            master,
                            componentType,
                            serviceType,
                            authenticate
                        }), new object[0]);
                    }
                }
            }
            catch (Exception ex2)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("ContactMasterAndGetEndpoint [{0}, {1}, {2}, {3}]: Exception: {4}", new object[]
                {
                    master,
                    componentType,
                    serviceType,
                    authenticate,
                    ex2
                }), new object[0]);
            }
            return null;
        }

        /// <summary>
        /// Must be called inside a service operation, because it stores the current operation
        /// context under the caller's type. A later call from the same type replaces the earlier
        /// context, depending on OperationContextManager.
        /// </summary>
        public void StoreSubsciber(NetworkComponentType callingComponentType)
        {
            this.m_subscribers.StoreCurrentOperationContext(callingComponentType);
        }

        /// <summary>
        /// This overload takes a caller type but resolves exactly as the overload without it.
        /// </summary>
        public Uri GetAuthenticatedEndpointForComponentAndService(NetworkComponentType callingComponentType, NetworkComponentType componentType, string serviceType, string schemeToMatch = null)
        {
            return ResolveEndpoint(componentType, serviceType, true, schemeToMatch);
        }

        public Uri GetAuthenticatedEndpointForComponentAndService(NetworkComponentType componentType, string serviceType, string schemeToMatch = null)
        {
            return ResolveEndpoint(componentType, serviceType, true, schemeToMatch);
        }

        /// <summary>
        /// Resolves without authentication, so a TCP endpoint is returned without contacting the
        /// target's authentication service.
        /// </summary>
        public Uri GetEndpointForComponentAndService(NetworkComponentType componentType, string serviceType, string schemeToMatch = null)
        {
            return ResolveEndpoint(componentType, serviceType, false, schemeToMatch);
        }

        /// <summary>
        /// Polls once a second until an endpoint resolves or the time runs out. For example, with
        /// timeoutMs 3000 there are lookups at about 0, 1, 2 and 3 seconds, then the loop ends. A
        /// zero or negative timeout gives a single lookup.
        /// </summary>
        public bool WaitForComponentAndService(NetworkComponentType componentType, string serviceType, int timeoutMs)
        {
            int tickCount = Environment.TickCount;
            Uri endpointForComponentAndService = this.GetEndpointForComponentAndService(componentType, serviceType, null);
            // Subtracting TickCount values in unchecked int arithmetic still gives the right
            // elapsed time when the counter wraps past int.MaxValue.
            while (endpointForComponentAndService == null && Environment.TickCount - tickCount < timeoutMs)
            {
                Thread.Sleep(1000);
                endpointForComponentAndService = this.GetEndpointForComponentAndService(componentType, serviceType, null);
            }
            return endpointForComponentAndService != null;
        }

        /// <summary>
        /// Pipe endpoints are local and pass through unchanged. TCP endpoints must have a literal
        /// IP host and must pass authentication with the component. Any other scheme, a null
        /// endpoint or a failed authentication gives null.
        /// </summary>
        private Uri AuthenticateEndpoint(NetworkComponentType componentType, Uri endpoint)
        {
            if (endpoint != null)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "AuthenticateEndpoint: Authenticate endpoint {0}", new object[]
                {
                    endpoint
                });
                if (endpoint.Scheme == "net.pipe")
                {
                    return endpoint;
                }
                if (endpoint.Scheme == "net.tcp")
                {
                    IPAddress iPAddress;
                    if (!IPAddress.TryParse(endpoint.Host, out iPAddress))
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "GetAuthenticatedEndpointForComponentAndService: URI's host was not a well formed IP address {0}", new object[]
                        {
                            endpoint.Host
                        });
                        return null;
                    }
                    int? connectionIndex;
                    if (NetworkAuthenticationClient.Instance.AuthenticateWithComponent(iPAddress.ToString(), componentType, out connectionIndex))
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "Got connection index from authentication {0}", new object[]
                        {
                            connectionIndex
                        });
                        // A successful authentication may assign this process a connection index.
                        // Storing it changes the local surface ID and triggers SurfaceIdChanged
                        // and the delayed subscriber broadcast.
                        if (connectionIndex != null)
                        {
                            this.SetConnectionIndex(connectionIndex);
                        }
                        return endpoint;
                    }
                    return null;
                }
                else
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "GetAuthenticatedEndpointForComponentAndService: Unexpected URI scheme {0}", new object[]
                    {
                        endpoint.Scheme
                    });
                }
            }
            return null;
        }

        /// <summary>
        /// Finds every component assigned to the address that authentication asked us to leave and
        /// marks each one NO_MACHINE. Matching is by exact string comparison with the stored
        /// address.
        /// </summary>
        private void OnDisconnect(object sender, DisconnectEventArgs e)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Warning, 0, "OnDisconnect: Asked to disconnect from {0}", new object[]
            {
                e.IpAddress
            });
            HashSet<NetworkComponentType> hashSet = new HashSet<NetworkComponentType>();
            // Matches are collected first and changed afterwards, because the dictionary cannot be
            // modified while it is being enumerated.
            lock (this.m_machines)
            {
                foreach (KeyValuePair<NetworkComponentType, string> current in this.m_machines)
                {
                    if (current.Value == e.IpAddress)
                    {
                        hashSet.Add(current.Key);
                    }
                }
            }
            foreach (NetworkComponentType current2 in hashSet)
            {
                // Removing the entry first means SetNoMachineMachineForComponentType finds no
                // previous address, so it raises the change events but does not call
                // CloseConnection for the address being dropped.
                lock (this.m_machines)
                {
                    this.m_machines.Remove(current2);
                }
                SetNoMachineMachineForComponentType(current2);
            }
        }

        /// <summary>
        /// Sources are tried in a fixed order, and the first one that applies decides the result
        /// even when it yields null. A master answer, or a permanent or assigned address, ends the
        /// search without trying local or grouped endpoints. schemeToMatch affects only the local
        /// step, where "net.tcp" skips the pipe lookup.
        /// </summary>
        private Uri ResolveEndpoint(NetworkComponentType componentType, string serviceType, bool authenticate, string schemeToMatch)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Authenticate {2}", new object[]
            {
                componentType,
                serviceType,
                authenticate
            });
            NetworkComponentType? masterForComponentType;
            lock (this.m_masters)
            {
                this.m_masters.TryGetValue(componentType, out masterForComponentType);
            }
            // With a master, the master's answer is returned as is. No local authentication is
            // done here, because the authenticate flag was passed to the master.
            if (masterForComponentType != null)
            {
                Uri uri = ContactMasterAndGetEndpoint(masterForComponentType.Value, componentType, serviceType, authenticate);
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Contacted master {2} and got endpoint {3}.", new object[]
                {
                    componentType,
                    serviceType,
                    masterForComponentType.Value,
                    uri
                });
                return uri;
            }
            string text;
            lock (this.m_permanentMachines)
            {
                this.m_permanentMachines.TryGetValue(componentType, out text);
            }
            // A permanent address takes precedence; the changeable assignment is read only when no
            // permanent one exists.
            if (text == null)
            {
                lock (this.m_machines)
                {
                    this.m_machines.TryGetValue(componentType, out text);
                }
            }
            if (text != null)
            {
                if (text == NO_MACHINE)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Set to not connect.", new object[]
                    {
                        componentType,
                        serviceType
                    });
                    return null;
                }
                // Machine assignments are always looked up as TCP endpoints on that IP, even when
                // the address is this machine's own.
                Uri uri = NetworkDatabaseLib.NetworkDatabase.Instance.FindEndpoint(serviceType, "net.tcp", componentType, text);
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Found endpoint {2}.", new object[]
                {
                    componentType,
                    serviceType,
                    uri
                });
                if (authenticate)
                {
                    uri = AuthenticateEndpoint(componentType, uri);
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Authenticated endpoint to give {2}.", new object[]
                    {
                        componentType,
                        serviceType,
                        uri
                    });
                }
                return uri;
            }
            // Reached only when the component has no master and no assigned machine. The main
            // adapter address must be a legal IPv4 address, or resolution stops here with null.
            string text2 = Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
            if (!IpAddressUtils.IsLegalAdapterIpv4Address(text2))
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "GetEndpointForComponentAndService: Main IP address is invalid: \"{0}\"", new object[]
                {
                    text2
                });
                return null;
            }
            // A local pipe is preferred when allowed. It is returned without authentication, which
            // AuthenticateEndpoint would skip for pipes anyway.
            if (schemeToMatch != "net.tcp")
            {
                Uri uri = NetworkDatabaseLib.NetworkDatabase.Instance.FindEndpoint(serviceType, "net.pipe", componentType, text2);
                if (uri != null)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Found local pipe {2}.", new object[]
                    {
                        componentType,
                        serviceType,
                        uri
                    });
                    return uri;
                }
            }
            // The TCP endpoint on this machine's own main address is tried next and authenticated
            // on request, the same way as a remote machine.
            Uri uri2 = NetworkDatabaseLib.NetworkDatabase.Instance.FindEndpoint(serviceType, "net.tcp", componentType, text2);
            if (uri2 != null)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Found local TCP/IP endpoint {2}.", new object[]
                {
                    componentType,
                    serviceType,
                    uri2
                });
                if (authenticate)
                {
                    uri2 = AuthenticateEndpoint(componentType, uri2);
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Authenticated endpoint to give {2}.", new object[]
                    {
                        componentType,
                        serviceType,
                        uri2
                    });
                }
                return uri2;
            }
            NetworkConnectionManager.NetworkGroupResolve networkGroupResolve;
            bool flag;
            lock (this.m_networkGroupResolves)
            {
                flag = this.m_networkGroupResolves.TryGetValue(componentType, out networkGroupResolve);
            }
            // The rank set is copied into an array for the lookup. A null NetworkIndex, as in
            // locally registered entries, is passed through to FindGroupedEndpoint unchanged.
            if (flag)
            {
                Uri uri3 = NetworkDatabaseLib.NetworkDatabase.Instance.FindGroupedEndpoint(serviceType, componentType, networkGroupResolve.MachineRanks.ToArray<MachineRank>(), networkGroupResolve.NetworkIndex);
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Found grouped endpoint {2}.", new object[]
                {
                    componentType,
                    serviceType,
                    uri3
                });
                if (authenticate)
                {
                    uri3 = AuthenticateEndpoint(componentType, uri3);
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetEndpointForComponentAndService: (Component {0} Service {1}) Authenticated endpoint to give {2}.", new object[]
                    {
                        componentType,
                        serviceType,
                        uri3
                    });
                }
                return uri3;
            }
            // No source applies: there is no master, machine, local endpoint or network-group
            // entry.
            return null;
        }

        /// <summary>
        /// Raised on a pool thread. A handler exception is traced and stops the remaining handlers
        /// in the invocation list.
        /// </summary>
        private void RaiseDisconnectFromComponent(NetworkComponentType componentType)
        {
            Task.Run(delegate ()
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("RaiseDisconnectFromComponent");
                    this.m_disconnectFromComponent?.Invoke(this, new DisconnectFromComponentEventArgs
                    {
                        Component = componentType
                    });
                }
                catch (Exception ex)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "RaiseDisconnectFromComponent: {0}", new object[]
                    {
                        ex
                    });
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Same pattern as RaiseDisconnectFromComponent: asynchronous, with handler failures traced
        /// and not passed back to the caller.
        /// </summary>
        private void RaiseComponentEndpointChanged(NetworkComponentType componentType)
        {
            Task.Run(delegate ()
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("RaiseComponentEndpointChanged");
                    this.m_componentEndpointChanged?.Invoke(this, new ComponentEndpointChangedEventArgs
                    {
                        Component = componentType
                    });
                }
                catch (Exception ex)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "RaiseComponentEndpointChanged: {0}", new object[]
                    {
                        ex
                    });
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Called on behalf of a remote component. Parsing is case-sensitive, so a type name that
        /// does not match exactly is ignored after the trace line. The caller's type is only
        /// traced.
        /// </summary>
        public void DisconnectionRequest(string callerNetworkType, string disconnectFromNetworkType)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "DisconnectionRequest: Got disconnection request from component {0} to disconnect from component {1}", new object[]
            {
                callerNetworkType,
                disconnectFromNetworkType
            });
            NetworkComponentType disconnectFrom;
            if (Enum.TryParse<NetworkComponentType>(disconnectFromNetworkType, false, out disconnectFrom))
            {
                RaiseDisconnectFromComponent(disconnectFrom);
            }
        }

        /// <summary>
        /// Accepts a change notice only when the caller is the configured master for the changed
        /// component. A notice from any other component, or an unparsable changed type, is dropped
        /// without notice. Only an unparsable caller type is traced as an error.
        /// </summary>
        public void EndpointForComponentChangedNotification(string callerNetworkComponentType, string changedNetworkComponentType)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "EndpointForComponentChangedNotification: Got endpoint changed notification from component {0} for change of endpoint for component {1}", new object[]
            {
                callerNetworkComponentType,
                changedNetworkComponentType
            });
            NetworkComponentType caller;
            if (Enum.TryParse<NetworkComponentType>(callerNetworkComponentType, false, out caller))
            {
                NetworkComponentType changed;
                if (Enum.TryParse<NetworkComponentType>(changedNetworkComponentType, false, out changed))
                {
                    // The decision is made under the m_masters lock, and the event is raised after
                    // the lock is released so that handlers cannot hold it.
                    bool flag = false;
                    lock (this.m_masters)
                    {
                        if (this.m_masters.ContainsKey(changed))
                        {
                            if (this.m_masters[changed] != null)
                            {
                                if (this.m_masters[changed].Value == caller)
                                {
                                    flag = true;
                                }
                            }
                        }
                    }
                    if (flag)
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "EndpointForComponentChangedNotification: Our master called.", new object[0]);
                        RaiseComponentEndpointChanged(changed);
                        return;
                    }
                }
            }
            else
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "EndpointForComponentChangedNotification: Could not convert caller's component type of {0}", new object[]
                {
                    callerNetworkComponentType
                });
            }
        }

        /// <summary>
        /// Entry point for a master's surface ID change. It converts the optional short into a
        /// SurfaceId for tracing and queues the handling task, but only when the parsed caller
        /// equals m_surfaceIdMaster. Calls from any other component are ignored.
        /// </summary>
        public void SurfaceIdForComponentChangedNotification(string callerNetworkComponentType, short? surfaceIdAsInt)
        {
            SurfaceId? surfaceIdFromSurfaceIdMaster = null;
            if (surfaceIdAsInt != null)
            {
                surfaceIdFromSurfaceIdMaster = new SurfaceId?(new SurfaceId(surfaceIdAsInt.Value));
            }
            SeverityTraceSource severityTraceSource = NetworkConnectionManager.s_trace;
            TraceEventType eventType = TraceEventType.Information;
            int id = 0;
            string str = "SurfaceIdForComponentChangedNotification: Got SurfaceId changed notification";
            string format = " from component {0} with SurfaceId {1}";
            object caller = callerNetworkComponentType;
            object arg;
            if (surfaceIdFromSurfaceIdMaster == null)
            {
                arg = null;
            }
            else
            {
                arg = surfaceIdFromSurfaceIdMaster.GetValueOrDefault().ToString();
            }
            if (arg == null)
            {
                arg = "null";
            }
            severityTraceSource.TraceEvent(eventType, id, str + string.Format(format, caller, arg), new object[0]);
            NetworkComponentType callerComponentType;
            if (Enum.TryParse<NetworkComponentType>(callerNetworkComponentType, false, out callerComponentType))
            {
                if (this.m_surfaceIdMaster != null && callerComponentType == this.m_surfaceIdMaster.Value)
                {
                    // The first notification starts the chain. Later ones are appended with
                    // ContinueWith, which runs even if the previous task faulted, so order is kept
                    // and one failure does not stop the queue.
                    if (this.m_surfaceIdChangedTask == null)
                    {
                        this.m_surfaceIdChangedTask = Task.Run(delegate ()
                        {
                            this.SurfaceIdForComponentChangedNotificationTask(callerNetworkComponentType, surfaceIdFromSurfaceIdMaster);
                        });
                        return;
                    }
                    this.m_surfaceIdChangedTask = this.m_surfaceIdChangedTask.ContinueWith(delegate (Task previous)
                    {
                        this.SurfaceIdForComponentChangedNotificationTask(callerNetworkComponentType, surfaceIdFromSurfaceIdMaster);
                    });
                    return;
                }
            }
            else
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdForComponentChangedNotification: Could not convert caller's component type of {0}", new object[]
                {
                    callerNetworkComponentType
                });
            }
        }

        /// <summary>
        /// Invalidates the cached master answer first, so that the SurfaceIdChanged handlers
        /// calling GetSurfaceId contact the master again and see the new value. The ID passed in is
        /// only traced.
        /// </summary>
        private void SurfaceIdForComponentChangedNotificationTask(string callerNetworkComponentType, SurfaceId? surfaceIdFromSurfaceIdMaster)
        {
            try
            {
                // The cache lock is held only to clear the value. Handlers run without it, and so
                // can re-fill the cache through ContactMasterAndGetSurfaceId.
                lock (this.m_surfaceIdFromSurfaceIdMasterLock)
                {
                    this.m_surfaceIdFromSurfaceIdMasterValid = false;
                    this.m_surfaceIdFromSurfaceIdMaster = null;
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SurfaceIdForComponentChangedNotificationTask: Invalidate m_surfaceIdFromSurfaceIdMaster....");
                }
                int tickCount = Environment.TickCount;
                SeverityTraceSource severityTraceSource = NetworkConnectionManager.s_trace;
                TraceEventType eventType = TraceEventType.Information;
                int id = 0;
                string str = "SurfaceIdForComponentChangedNotificationTask: Notification from ";
                string format = "component {0} with SurfaceId {1} STARTS @{2}";
                object caller = callerNetworkComponentType;
                object arg;
                if (surfaceIdFromSurfaceIdMaster == null)
                {
                    arg = null;
                }
                else
                {
                    arg = surfaceIdFromSurfaceIdMaster.GetValueOrDefault().ToString();
                }
                if (arg == null)
                {
                    arg = "null";
                }
                severityTraceSource.TraceEvent(eventType, id, str + string.Format(format, caller, arg, tickCount), new object[0]);
                ThreadManager.AddAndSetDebugName("SurfaceIdForComponentChangedNotification");
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SurfaceIdForComponentChangedNotificationTask: It's our surface master. Raise surface ID changed.", new object[0]);
                this.RaiseSurfaceIdChanged();
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SurfaceIdForComponentChangedNotificationTask: Notification from " + string.Format("component {0} (started @{1}) ENDS after {2}", callerNetworkComponentType, tickCount, Environment.TickCount - tickCount), new object[0]);
            }
            catch (Exception ex)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdForComponentChangedNotificationTask: Task failed with {0}", new object[]
                {
                    ex
                });
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Pushes this process's surface ID to one subscriber on a pool thread. The subscriber's
        /// callback contract must report version 3 or later; older subscribers are traced and
        /// skipped.
        /// </summary>
        private void InformSubscriberOfSurfaceIdChangeAsync(OperationContext context, NetworkComponentType subscriber, short? surfaceIdAsShort)
        {
            Task.Run(delegate ()
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("InformSubscribersOfSurfaceIdChangeAsync");
                    int num = context.GetCallbackChannel<IConnectionServiceCallback>().ConnectionCallbackVersion();
                    // ConnectionCallbackVersion is a separate round trip made before the real
                    // call, so each notice costs two calls on the callback channel.
                    if (num >= 3)
                    {
                        context.GetCallbackChannel<IConnectionServiceCallback>().SurfaceIdForComponentChanged(NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString(), surfaceIdAsShort);
                    }
                    else
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "InformSubscribersOfSurfaceIdChangeAsync: Version too old ({0}) calling {1}", new object[]
                        {
                            num,
                            subscriber
                        });
                    }
                }
                catch (Exception ex)
                {
                    NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "InformSubscribersOfSurfaceIdChangeAsync: Call back to subscriber {0} failed with {1}", new object[]
                    {
                        subscriber,
                        ex
                    });
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Merges bursts of changes. The first call within an idle period arms a single-shot
        /// two-second timer, and any call while it is pending returns at once. For example,
        /// SetConnectivityMode followed by SetConnectionIndex within two seconds gives one
        /// broadcast, carrying the state after both.
        /// </summary>
        private void InformSubscribersOfSurfaceIdChange()
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "KICK OFF inform subscribers of surface ID change...", new object[0]);
            lock (this.m_informSubscribersLock)
            {
                if (this.m_informSubscribersPending)
                {
                    return;
                }
                this.m_informSubscribersPending = true;
                NetworkConnectionManager.InformTimerState timerState = new NetworkConnectionManager.InformTimerState();
                // The timer is stored in its own state object so the callback can dispose it.
                // Timeout.InfiniteTimeSpan makes it fire once.
                timerState.Timer = new Timer(new TimerCallback(InformSubscribersOfSurfaceIdChangeTimerCallback), timerState, TimeSpan.FromSeconds(2.0), Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Clears the pending flag before sending, so a change that arrives during the broadcast
        /// arms a new timer instead of being lost. The surface ID is read at send time, so
        /// subscribers get the latest value, not the one that first armed the timer.
        /// </summary>
        private void InformSubscribersOfSurfaceIdChangeTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("InformSubscribersOfSurfaceIdChangeTimerCallback");
                lock (this.m_informSubscribersLock)
                {
                    this.m_informSubscribersPending = false;
                    ((NetworkConnectionManager.InformTimerState)state).Timer.Dispose();
                }
                Dictionary<NetworkComponentType, OperationContext> operationContexts = this.m_subscribers.GetOperationContexts();
                // This may contact the surface ID master or start the retry timer, like any other
                // GetSurfaceId call. A null result is sent to subscribers as a null short.
                SurfaceId? surfaceId = this.GetSurfaceId();
                short? num;
                num = null;
                if (surfaceId != null)
                {
                    num = new short?((short)surfaceId.Value);
                }
                SeverityTraceSource severityTraceSource = NetworkConnectionManager.s_trace;
                TraceEventType eventType = TraceEventType.Information;
                int id = 0;
                string format = "INFORM subscribers our surface ID has changed to {0}";
                object arg;
                if (surfaceId == null)
                {
                    arg = null;
                }
                else
                {
                    arg = surfaceId.GetValueOrDefault().ToString();
                }
                if (arg == null)
                {
                    arg = "null";
                }
                severityTraceSource.TraceEvent(eventType, id, string.Format(format, arg), new object[0]);
                foreach (KeyValuePair<NetworkComponentType, OperationContext> current in operationContexts)
                {
                    this.InformSubscriberOfSurfaceIdChangeAsync(current.Value, current.Key, num);
                }
            }
            catch (Exception ex)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("InformSubscribersOfSurfaceIdChangeTimerCallback: Failed with {0}", ex));
                // The exception escapes the timer callback only when the process is set to
                // terminate on unhandled exceptions. Otherwise it is only traced.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Updates the local mode, then raises SurfaceIdChanged synchronously and schedules the
        /// delayed subscriber broadcast. While a surface ID master is set, GetSurfaceId does not
        /// use this value.
        /// </summary>
        public void SetConnectivityMode(ConnectivityMode connectivityMode)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SetConnectivityMode: ConnectivityMode set to {0}", new object[]
            {
                connectivityMode
            });
            this.m_connectivityMode = connectivityMode;
            this.RaiseSurfaceIdChanged();
            this.InformSubscribersOfSurfaceIdChange();
        }

        /// <summary>
        /// A null index removes the local surface ID just as ClearSurfaceId does.
        /// AuthenticateEndpoint calls this whenever authentication returns an index.
        /// </summary>
        public void SetConnectionIndex(int? connectionIndex)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SetConnectionIndex: Connection index set to {0}", new object[]
            {
                connectionIndex
            });
            this.m_connectionIndex = connectionIndex;
            this.RaiseSurfaceIdChanged();
            this.InformSubscribersOfSurfaceIdChange();
        }

        /// <summary>
        /// With no master set, the next GetSurfaceId returns null and starts the retry timer, which
        /// raises SurfaceIdChanged once an index is set again.
        /// </summary>
        public void ClearSurfaceId()
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "ClearSurfaceId: Connection index cleared.", new object[0]);
            this.m_connectionIndex = null;
            this.RaiseSurfaceIdChanged();
            this.InformSubscribersOfSurfaceIdChange();
        }

        /// <summary>
        /// Changes the source of future GetSurfaceId calls and raises nothing. Subscribers learn of
        /// the new value only on the next change or notification.
        /// </summary>
        public void SetSurfaceIdMaster(NetworkComponentType componentType)
        {
            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SetSurfaceIdMaster: Surface ID master set to {0}.", new object[]
            {
                componentType
            });
            this.m_surfaceIdMaster = new NetworkComponentType?(componentType);
        }

        /// <summary>
        /// Returns the master's answer when a master is set, otherwise the local mode and index
        /// when an index is set, and otherwise null. On null it arms at most one five-second retry
        /// that raises SurfaceIdChanged once some later call gets a value.
        /// </summary>
        public SurfaceId? GetSurfaceId()
        {
            SurfaceId? surfaceId = null;
            if (this.m_surfaceIdMaster != null)
            {
                // Uses the cached master answer when valid, so a cached null is returned here
                // without asking the master again until a change notification clears the cache.
                surfaceId = this.ContactMasterAndGetSurfaceId(this.m_surfaceIdMaster.Value);
            }
            else if (this.m_connectionIndex != null)
            {
                surfaceId = new SurfaceId?(new SurfaceId(this.m_connectivityMode, this.m_connectionIndex.Value));
            }
            if (surfaceId == null)
            {
                lock (this.m_surfaceIdCallbackLock)
                {
                    // The flag is checked and set under one lock, so concurrent null results start
                    // only one timer. The timer's own GetSurfaceId calls see the flag set and do
                    // not start another.
                    if (!this.m_surfaceIdCallbackRegistered)
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "GetSurfaceId: Register to be called back when Surface ID changes.");
                        // The timer calls this action only after a retry has produced a value. It
                        // clears the flag first so that a later null result can arm a new retry,
                        // then raises SurfaceIdChanged.
                        this.StartSurfaceIdTimer(delegate (object state, SurfaceId? newSurfaceId)
                        {
                            lock (this.m_surfaceIdCallbackLock)
                            {
                                this.m_surfaceIdCallbackRegistered = false;
                            }
                            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Information, 0, "SurfaceIdUpdateCallback: Raising Surface ID Changed.");
                            this.RaiseSurfaceIdChanged();
                        }, this);
                        this.m_surfaceIdCallbackRegistered = true;
                    }
                }
            }
            return surfaceId;
        }

        /// <summary>
        /// Starts a single-shot five-second timer whose callback retries GetSurfaceId and either
        /// calls callbackAction once with the value or re-arms itself.
        /// </summary>
        private void StartSurfaceIdTimer(Action<object, SurfaceId?> callbackAction, object callbackState)
        {
            NetworkConnectionManager.SurfaceIdTimerState timerState = new NetworkConnectionManager.SurfaceIdTimerState
            {
                CallbackAction = callbackAction,
                CallbackState = callbackState
            };
            // The timer is created with the state object and then stored into it, so
            // SurfaceIdTimerCallback can re-arm or dispose the same timer.
            Timer timer = new Timer(new TimerCallback(SurfaceIdTimerCallback), timerState, TimeSpan.FromSeconds(5.0), Timeout.InfiniteTimeSpan);
            timerState.CallbackTimer = timer;
        }

        /// <summary>
        /// Returns the surface ID at once when known. Otherwise it returns null and starts a
        /// private retry timer that later calls callbackAction with the value. The action is
        /// therefore not called when a value is returned here.
        /// </summary>
        public SurfaceId? GetSurfaceIdCallback(Action<object, SurfaceId?> callbackAction, object callbackState)
        {
            SurfaceId? surfaceId = this.GetSurfaceId();
            if (surfaceId == null)
            {
                this.StartSurfaceIdTimer(callbackAction, callbackState);
            }
            return surfaceId;
        }

        /// <summary>
        /// Makes sure callbackAction runs exactly once with a value: immediately on this thread if
        /// one is known now, otherwise later from the retry timer.
        /// </summary>
        public void GetSurfaceIdCallbackAlways(Action<object, SurfaceId?> callbackAction, object callbackState)
        {
            SurfaceId? surfaceIdCallback = this.GetSurfaceIdCallback(callbackAction, callbackState);
            if (surfaceIdCallback != null)
            {
                callbackAction(callbackState, surfaceIdCallback);
            }
        }

        /// <summary>
        /// Each tick asks GetSurfaceId again. On success it invokes the stored action and disposes
        /// the timer. On null it re-arms five seconds later, so it keeps retrying until a value
        /// appears. An exception is traced, and the timer is then neither disposed nor re-armed.
        /// </summary>
        private void SurfaceIdTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SurfaceIdTimerCallback");
                SurfaceId? surfaceId = this.GetSurfaceId();
                // When the action throws, the Dispose after it is skipped and the exception is
                // traced below. Because the timer is single-shot, it does not fire again.
                if (surfaceId != null)
                {
                    ((NetworkConnectionManager.SurfaceIdTimerState)state).CallbackAction(((NetworkConnectionManager.SurfaceIdTimerState)state).CallbackState, surfaceId);
                    ((NetworkConnectionManager.SurfaceIdTimerState)state).CallbackTimer.Dispose();
                }
                else
                {
                    ((NetworkConnectionManager.SurfaceIdTimerState)state).CallbackTimer.Change(TimeSpan.FromSeconds(5.0), Timeout.InfiniteTimeSpan);
                }
            }
            catch (Exception ex)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "SurfaceIdTimerCallback: Exception: {0}", new object[]
                {
                    ex
                });
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Returns the cached answer when valid. Otherwise it asks the master for the surface ID of
        /// this process's component type and caches the result, even when it is null. Connection
        /// failures and exceptions return null without touching the cache.
        /// </summary>
        private SurfaceId? ContactMasterAndGetSurfaceId(NetworkComponentType master)
        {
            try
            {
                lock (this.m_surfaceIdFromSurfaceIdMasterLock)
                {
                    if (this.m_surfaceIdFromSurfaceIdMasterValid)
                    {
                        return this.m_surfaceIdFromSurfaceIdMaster;
                    }
                }
                // Connecting may take a while under the m_clients lock. The cache lock is not held
                // here, so concurrent callers may each ask the master.
                DuplexManagedClient<IConnectionService, IConnectionServiceCallback> duplexManagedClient = this.GetCommunicationClientForComponent(master);
                if (duplexManagedClient != null)
                {
                    if (duplexManagedClient.ConnectedOk)
                    {
                        try
                        {
                            object clientLock = duplexManagedClient.ClientLock;
                            // Lock order is the client lock first, then the cache lock. Code that
                            // takes both must keep this order to avoid deadlock.
                            lock (clientLock)
                            {
                                SurfaceId? surfaceId = null;
                                short? surfaceIdOfComponent = duplexManagedClient.Client.GetSurfaceIdOfComponent(NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                                if (surfaceIdOfComponent != null)
                                {
                                    surfaceId = new SurfaceId?(new SurfaceId(surfaceIdOfComponent.Value));
                                }
                                lock (this.m_surfaceIdFromSurfaceIdMasterLock)
                                {
                                    // Marking the cache valid with a null value records that the
                                    // master answered without an ID, which is not the same as
                                    // never having asked.
                                    this.m_surfaceIdFromSurfaceIdMasterValid = true;
                                    this.m_surfaceIdFromSurfaceIdMaster = surfaceId;
                                    SeverityTraceSource severityTraceSource = NetworkConnectionManager.s_trace;
                                    TraceEventType eventType = TraceEventType.Information;
                                    int id = 0;
                                    string format = "ContactMasterAndGetSurfaceId: m_surfaceIdFromSurfaceIdMaster set to {{{0}}}";
                                    object arg;
                                    if (surfaceId == null)
                                    {
                                        arg = null;
                                    }
                                    else
                                    {
                                        arg = surfaceId.GetValueOrDefault().ToString();
                                    }
                                    if (arg == null)
                                    {
                                        arg = "null";
                                    }
                                    severityTraceSource.TraceEvent(eventType, id, string.Format(format, arg));
                                }
                                return surfaceId;
                            }
                        }
                        catch (Exception ex)
                        {
                            NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "ContactMasterAndGetSurfaceId: Exception getting SurfaceId: {0}", new object[]
                            {
                                ex
                            });
                        }
                    }
                    else
                    {
                        NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "ContactMasterAndGetSurfaceId: Failed to connect!");
                    }
                }
            }
            catch (Exception ex2)
            {
                NetworkConnectionManager.s_trace.TraceEvent(TraceEventType.Error, 0, "ContactMasterAndGetSurfaceId: Exception: {0}", new object[]
                {
                    ex2
                });
            }
            return null;
        }

        /// <summary>
        /// Adds a "CONnections" level with five commands under the shared "Network" level.
        /// FindOrAddLevel lets other components reuse that parent level.
        /// </summary>
        private void RegisterCommands()
        {
            CmdLevel cmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            CmdLevel cmdLevel2 = new CmdLevel("CONnections", "Network Connection Manager - see what we're connecting to.");
            cmdLevel2.AddCmd(new Cmd("Machines", "Show the machine to use for each component.", new CmdDelegate(this.ShowMachines)));
            cmdLevel2.AddCmd(new Cmd("MAsters", "Show the master to ask about each component.", new CmdDelegate(this.ShowMasters)));
            cmdLevel2.AddCmd(new Cmd("Endpoints", "[service name] Show endpoints all components.", new CmdArgsDelegate(this.ShowEndpoints), new Argument[]
            {
                new OptionalArgument("serviceName", "Service Name (IAssignerService for instance", new object[0])
            }));
            cmdLevel2.AddCmd(new Cmd("NetworkGrouped", "Show components which can be resolved using Network Group", new CmdDelegate(this.ShowNetworkGrouped)));
            cmdLevel2.AddCmd(new Cmd("SurfaceId", "Show the Surface ID information.", new CmdDelegate(this.ShowSurfaceId)));
            cmdLevel.AddCmd(cmdLevel2);
        }

        /// <summary>
        /// Prints the local mode and index, then the effective surface ID. GetSurfaceId may contact
        /// the master or start the retry timer, so running this command can have those effects.
        /// </summary>
        private void ShowSurfaceId()
        {
            Console.WriteLine("Local ConnectivityMode: {0}", this.m_connectivityMode);
            string str = "Local Connection Index: {0}";
            int? connectionIndex = this.m_connectionIndex;
            string text;
            int num;
            if (connectionIndex == null)
            {
                text = null;
            }
            else
            {
                num = connectionIndex.GetValueOrDefault();
                text = num.ToString(CultureInfo.InvariantCulture);
            }
            if (text == null)
            {
                text = "Not Set.";
            }
            Console.WriteLine(str, text);
            // The master is read once into a local copy, so the master shown and the branch taken
            // agree even if SetSurfaceIdMaster runs during the command.
            NetworkComponentType? surfaceIdMaster = this.m_surfaceIdMaster;
            if (surfaceIdMaster != null)
            {
                SurfaceId? surfaceId = this.GetSurfaceId();
                Console.WriteLine("Surface ID Master: {0} Surface ID: {1}", surfaceIdMaster.Value, (surfaceId != null) ? surfaceId.ToString() : "Could not get surface ID from master.");
                return;
            }
            SurfaceId? surfaceId2 = this.GetSurfaceId();
            string format = "Surface ID is defined locally as {0}";
            object arg;
            if (surfaceId2 == null)
            {
                arg = null;
            }
            else
            {
                arg = surfaceId2.GetValueOrDefault().ToString();
            }
            if (arg == null)
            {
                arg = "No local surface ID.";
            }
            Console.WriteLine(format, arg);
        }

        /// <summary>
        /// Resolves the named service for every component type without authentication, using a
        /// fixed default service name when no argument is given. Resolution can contact masters and
        /// open connections, so the command may be slow.
        /// </summary>
        private void ShowEndpoints(UserArgumentValues args)
        {
            string value = "PRIRORA.AssignerService.IAssignerService";
            if (args.ArgumentIsPresent("serviceName"))
            {
                args.GetValueForArgument("serviceName", out value);
            }
            Console.WriteLine("{0} Endpoints:", value);
            // NONE means ResolveEndpoint returned null for that component, whether it has no
            // source or is marked NO_MACHINE.
            foreach (object obj in Enum.GetValues(typeof(NetworkComponentType)))
            {
                Uri endpointForComponentAndService = this.GetEndpointForComponentAndService((NetworkComponentType)obj, value, null);
                Console.WriteLine("Component {0} endpoint {1}", obj, (endpointForComponentAndService == null) ? "NONE" : endpointForComponentAndService.AbsoluteUri);
            }
        }

        /// <summary>
        /// Each dictionary is printed under its own lock, so the two listings are separate
        /// snapshots and may not match each other if a change happens in between.
        /// </summary>
        private void ShowMachines()
        {
            lock (this.m_permanentMachines)
            {
                if (this.m_permanentMachines.Count > 0)
                {
                    Console.WriteLine("Permanent Machines:");
                    foreach (KeyValuePair<NetworkComponentType, string> current in this.m_permanentMachines)
                    {
                        Console.WriteLine("  Component {0} is permanently on machine {1}", current.Key, current.Value);
                    }
                }
                else
                {
                    Console.WriteLine("No permanent machines configured.");
                }
            }
            lock (this.m_machines)
            {
                if (this.m_machines.Count > 0)
                {
                    Console.WriteLine("Machines:");
                    foreach (KeyValuePair<NetworkComponentType, string> current2 in this.m_machines)
                    {
                        Console.WriteLine("  Component {0} is on machine {1}", current2.Key, current2.Value);
                    }
                }
                else
                {
                    Console.WriteLine("No machines configured.");
                }
            }
        }

        /// <summary>
        /// The values are nullable, so a null master would print as an empty value.
        /// SetEndpointMaster never stores one.
        /// </summary>
        private void ShowMasters()
        {
            lock (this.m_masters)
            {
                Console.WriteLine("Masters:");
                if (this.m_masters.Count > 0)
                {
                    foreach (KeyValuePair<NetworkComponentType, NetworkComponentType?> current in this.m_masters)
                    {
                        Console.WriteLine("  For component {0} we ask master {1}", current.Key, current.Value);
                    }
                }
                else
                {
                    Console.WriteLine("No masters configured.");
                }
            }
        }

        /// <summary>
        /// Prints each entry's ranks, network index (Any when null) and info source. The return
        /// inside the using block still releases the enumerator and the lock.
        /// </summary>
        private void ShowNetworkGrouped()
        {
            lock (this.m_networkGroupResolves)
            {
                if (this.m_networkGroupResolves.Any<KeyValuePair<NetworkComponentType, NetworkConnectionManager.NetworkGroupResolve>>())
                {
                    Console.WriteLine("The following components can be resolved using Network Group:");
                    using (Dictionary<NetworkComponentType, NetworkConnectionManager.NetworkGroupResolve>.Enumerator enumerator = this.m_networkGroupResolves.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<NetworkComponentType, NetworkConnectionManager.NetworkGroupResolve> current = enumerator.Current;
                            string text = string.Format("  {0}: ", current.Key);
                            string text2 = string.Format("Ranks: [{0}] | ", current.Value.MachineRanks.AsString(false, false, ","));
                            string str = "Network Index: {0} | ";
                            int? networkIndex = current.Value.NetworkIndex;
                            string text3;
                            if (networkIndex == null)
                            {
                                text3 = null;
                            }
                            else
                            {
                                int valueOrDefault = networkIndex.GetValueOrDefault();
                                text3 = valueOrDefault.ToString();
                            }
                            if (text3 == null)
                            {
                                text3 = "Any";
                            }
                            Console.WriteLine(text + text2 + string.Format(str, text3) + string.Format("Info Source: {0}", current.Value.ResolveInfoSource));
                        }
                        return;
                    }
                }
                Console.WriteLine("No components are resolved using Network Group.");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Holds the single-shot timer of a delayed subscriber broadcast so the timer callback can
        /// dispose it under m_informSubscribersLock.
        /// </summary>
        private class InformTimerState
        {
            private System.Threading.Timer m_timer;

            public InformTimerState()
            {
            }

            public Timer Timer
            {
                get
                {
                    return this.m_timer;
                }
                set
                {
                    this.m_timer = value;
                }
            }
        }

        /// <summary>
        /// Per-request state for a surface ID retry: the action to call with the value, its opaque
        /// state argument, and the timer that the callback re-arms or disposes.
        /// </summary>
        private class SurfaceIdTimerState
        {
            private System.Threading.Timer m_callbackTimer;

            private Action<object, SurfaceId?> m_callbackAction;

            private object m_callbackState;

            public SurfaceIdTimerState()
            {
            }

            public Timer CallbackTimer
            {
                get
                {
                    return this.m_callbackTimer;
                }
                set
                {
                    this.m_callbackTimer = value;
                }
            }
            public Action<object, SurfaceId?> CallbackAction
            {
                get
                {
                    return this.m_callbackAction;
                }
                set
                {
                    this.m_callbackAction = value;
                }
            }
            public object CallbackState
            {
                get
                {
                    return this.m_callbackState;
                }
                set
                {
                    this.m_callbackState = value;
                }
            }

        }

        #endregion
    }
}
