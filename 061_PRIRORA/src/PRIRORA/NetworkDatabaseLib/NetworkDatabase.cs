/*
 * Keeps a process-wide table of machines, keyed by IP address, with the components and services
 * each one runs; it is filled by querying peers' information services. StartDiscovering records
 * our component type and listens for UDP announcements. MakeDiscoverable hosts our own information
 * service over TCP and named pipes and starts the network thread, and StartLocalDiscovery starts
 * the local thread. The network thread runs a WS-Discovery find, queues each information-service
 * URI found or announced, and queries them through cached clients; the local thread does the same
 * for named-pipe endpoints handed in through InformLocalEndpoints. Components not refreshed by a
 * pass go offline by pass-counter comparison, and an IP change pauses both threads on a shared
 * flag while every table is cleared.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>
    /// The constructor registers the Network/Database console commands with the shared command
    /// interpreter.
    /// </summary>
    public class NetworkDatabase
    {
        #region public methods
        /// <summary>
        /// Created on first access through Lazy, whose default mode runs the constructor only once
        /// even under concurrent access.
        /// </summary>
        public static NetworkDatabase Instance => _instance.Value;
        /// <summary>
        /// Raised once from MakeDiscoverable, with the first base address of the named-pipe
        /// information service.
        /// </summary>
        public event EventHandler<NowDiscoverableEventArgs> NowDiscoverable;
        /// <summary>
        /// Raised on the discovery threads after each completed pass, carrying whether it was a
        /// Network or Local pass. Handlers run on those threads and delay the next pass.
        /// </summary>
        public event EventHandler<DiscoveryCompleteEventArgs> DiscoveryComplete;
        /// <summary>
        /// Raised by the local thread at the start of each cycle; whatever list
        /// InformLocalEndpoints stores during the following seven-second sleep is what that cycle
        /// consumes.
        /// </summary>
        public event EventHandler DeliverLocalEndpoints;
        public NetworkComponentType ComponentType
        {
            get
            {
                // Only logs while the value is still Unknown and does not throw.
                // InformationService.ComponentType and the version-8 queries read this value.
                if (_componentType == NetworkComponentType.Unknown) { _trace.TraceEvent(TraceEventType.Error, 0, "ComponentType: Inquired about before it has been set."); }
                return _componentType;
            }
            private set => _componentType = value;
        }
        /// <summary>
        /// Sets ComponentType, which the information service and version-8 queries read, so it
        /// belongs before MakeDiscoverable. The announcement host turns off
        /// UseSynchronizationContext so Hello callbacks run on WCF threads rather than being posted
        /// to the caller's context.
        /// </summary>
        public void StartDiscovering(NetworkComponentType componentType)
        {
            ComponentType = componentType;
            // Passes the capitals-and-digits short form of the type name, for example "BCV1" for
            // BroadcastChannelView1.
            NetworkServiceManagerLib.NetworkServiceManager.Instance.SetComponentTypePart(NetworkComponentTypeHelper.ShortEnumName(componentType));
            var service = new AnnouncementService();
            service.OnlineAnnouncementReceived += OnAnnounceOnline;
            service.OfflineAnnouncementReceived += OnAnnounceOffline;
            var discoveryHost = new ServiceHost(service);
            discoveryHost.Description.Behaviors.Find<ServiceBehaviorAttribute>().UseSynchronizationContext = false;
            var endpoint = new UdpAnnouncementEndpoint();
            // Inserts NoReplyListenerBindingElement above the UDP transport before the endpoint is
            // added, so the host cannot build a request-reply listener for announcements.
            MangleCustomBinding(endpoint);
            discoveryHost.AddServiceEndpoint(endpoint);
            discoveryHost.Open();
        }
        public void MakeDiscoverable()
        {
            NetworkServiceManagerLib.NetworkServiceManager.Instance.ServiceStateChanged += OnServiceStateChanged;
            var infoService = new InformationService();
            // The TCP instance is the one made discoverable and later announced. The named-pipe
            // instance below serves the same InformationService object to processes on this host.
            _informationService = new SingletonManagedService<IInformationService>(infoService, new[] {DefaultBindings.MakeDefaultTcpBinding()}, null);
            _informationService.MakeDiscoverable(false);
            _informationService.OpenService();
            var localInformationService = new SingletonManagedService<IInformationService>(infoService, new[] {DefaultBindings.MakeDefaultNetPipeBinding()}, null);
            localInformationService.OpenService();
            // Subscribes OnIpAddressChange, so an address change triggers ResetDiscovery and a
            // fresh announcement.
            Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(OnIpAddressChange);
            // A background, lowest-priority thread neither keeps the process alive nor competes
            // with foreground work.
            var networkThread = new Thread(NetworkDiscovery)
            {
                Name = "Network Database Discovery Thread",
                IsBackground = true,
                Priority = ThreadPriority.Lowest
            };
            ThreadManager.Add(networkThread);
            networkThread.Start();
            // Signals readiness only after both hosts are open and the network thread has started.
            FireNowDiscoverable(localInformationService.BaseAddresses.First());
        }
        public void StartLocalDiscovery()
        {
            var localThread = new Thread(LocalDiscovery)
            {
                Name = "Network Database Local Discovery Thread",
                IsBackground = true,
                Priority = ThreadPriority.Lowest
            };
            ThreadManager.Add(localThread);
            localThread.Start();
        }
        /// <summary>
        /// Falls back to the IP address itself when the machine is not in the table; GetUserName
        /// below does the same.
        /// </summary>
        public string GetMachineName(string ipAddress)
        {
            var machineName = ipAddress;
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(ipAddress, out var machineInformation))
                {
                    machineName = machineInformation.MachineName;
                }
            }
            return machineName;
        }
        public string GetUserName(string ipAddress)
        {
            var userName = ipAddress;
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(ipAddress, out var machineInformation))
                {
                    userName = machineInformation.UserName;
                }
            }
            return userName;
        }
        public string GetNetworkGroup(string ipAddress)
        {
            // Returns null, not the IP, for an unknown machine, which
            // MachineInSameNetworkGroupAsUs relies on to return false.
            string networkGroup = null;
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(ipAddress, out var machineInformation))
                {
                    networkGroup = machineInformation.NetworkGroup;
                }
            }
            return networkGroup;
        }
        /// <summary>
        /// True only when the machine's stored group is non-empty, our own group is valid, and the
        /// two strings are equal.
        /// </summary>
        public bool MachineInSameNetworkGroupAsUs(string ipAddress)
        {
            var networkGroup = GetNetworkGroup(ipAddress);
            if (!string.IsNullOrEmpty(networkGroup))
            {
                if (NetworkGroupManager.Instance.NetworkGroupValid())
                {
                    if (networkGroup == NetworkGroupManager.Instance.GetNetworkGroup())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public int GetNetworkIndex(string ipAddress)
        {
            // Returns 0 for an unknown machine, the same value a failing NetworkIndex call on the
            // peer side returns.
            var networkIndex = 0;
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(ipAddress, out var machineInformation))
                {
                    networkIndex = machineInformation.NetworkIndex;
                }
            }
            return networkIndex;
        }
        /// <summary>
        /// Replaces the pending list reference. The local thread copies it and sets the field back
        /// to null, so each delivered list feeds at most one pass, and a pass with no fresh
        /// delivery logs an error.
        /// </summary>
        public void InformLocalEndpoints(List<string> localEndpoints)
        {
            lock (_localEndpointsLockObject)
            {
                _localEndpoints = localEndpoints;
            }
        }
        /// <summary>
        /// For entries other than our own main IP, named-pipe endpoints are stripped, because pipes
        /// only reach processes on this host. Services left with no endpoint are then dropped,
        /// while our own entry keeps all its endpoints.
        /// </summary>
        public IEnumerable<ServiceInformation> GetAllServicesOfTypeForComponent(string serviceType, string componentType)
        {
            var ret = new List<ServiceInformation>();
            lock (_databaseMachines)
            {
                foreach (var kvp in _databaseMachines)
                {
                    var serviceInfo = kvp.Value.GetServiceOfTypeForComponent(serviceType, componentType);
                    if (serviceInfo != null)
                    {
                        if (kvp.Value.IpAddress != Singleton<HostNetworkInfo>.Instance.GetMainIpAddress())
                        {
                            serviceInfo.RemoveNamedPipeEndpoints();

                            if (serviceInfo.HasAtLeastOneEndpoint())
                            {
                                ret.Add(serviceInfo);
                            }
                        }
                        else
                        {
                            ret.Add(serviceInfo);
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Same filtering as GetAllServicesOfTypeForComponent, but across every component of every
        /// machine.
        /// </summary>
        public IEnumerable<ServiceInformation> GetAllServicesOfType(string serviceType)
        {
            var ret = new List<ServiceInformation>();
            lock (_databaseMachines)
            {
                foreach (var kvp in _databaseMachines)
                {
                    var thisMachinesListOfServices = kvp.Value.GetAllServicesOfType(serviceType);
                    if (thisMachinesListOfServices != null)
                    {
                        if (kvp.Value.IpAddress != Singleton<HostNetworkInfo>.Instance.GetMainIpAddress())
                        {
                            foreach (var service in thisMachinesListOfServices)
                            {
                                service.RemoveNamedPipeEndpoints();

                                if (service.HasAtLeastOneEndpoint()) { ret.Add(service); }
                            }
                        }
                        else
                        {
                            ret.AddRange(thisMachinesListOfServices);
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Answers peers' KnowsAboutThisMachineAndComponent calls, and every answer is traced at
        /// Verbose.
        /// </summary>
        public bool DoWeKnowAboutMachineAndComponent(string machineIp, string componentType)
        {
            var ret = false;
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(machineIp, out var machineInformation))
                {
                    ret = machineInformation.HasComponent(componentType);
                }
            }
            _trace.TraceEvent(TraceEventType.Verbose, 0, $"DoWeKnowAboutMachineAndComponent: Machine:[{machineIp}] " +
                                                         $"Component:\"{componentType}\" Returning:{ret}");
            return (ret);
        }
        /// <summary>
        /// Returns false, not null, for an unknown machine; a known machine passes on the
        /// component's tri-state value.
        /// </summary>
        public bool? DoTheyKnowAboutUs(string machineIp, string componentType)
        {
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(machineIp, out var machineInformation))
                {
                    return (machineInformation.DoTheyKnowAboutUs(componentType));
                }
            }
            return (false);
        }

        /// <summary>
        /// Find an endpoint for a given service by name for a given machine IP, if it's available)
        /// by checking all machines in the db for the service and type.
        /// </summary>
        /// <param name="serviceType">Service Type e.g. "INetworkedLanguageService"</param>
        /// <param name="scheme">System.Uri.UriScheme e.g. System.Uri.UriSchemeNetPipe</param>
        /// <param name="componentType">Component Type e.g. PrologEngine</param>
        /// <param name="machineIp">Machine with IP Address machineIp</param>
        /// <returns>Uri or null if not available</returns>
        /// <exception cref="ArgumentNullException">null argument</exception>
        public Uri FindEndpoint(string serviceType, string scheme, NetworkComponentType componentType, string machineIp)
        {
            // Refreshes the component first with a live information query, which can block for the
            // client timeouts and may mark it offline. The lookup below then reads whatever the
            // table holds afterwards.
            CheckOnlineStatus(machineIp, componentType.ToString());
            var serviceInformation = FindServiceInformationForServiceType(serviceType, componentType.ToString(), machineIp);
            return serviceInformation?.GetUri(scheme);
        }

        /// <summary>
        /// Find an endpoint for a given service with the given type, for any other machine in
        /// the same ranked/indexed grouping as us.
        /// </summary>
        /// <param name="serviceType">Service Type e.g. "INetworkedLanguageService"</param>
        /// <param name="componentType">Component Type e.g. PrologEngine</param>
        /// <param name="onlyTheseRanks">Only these machine ranks</param>
        /// <param name="onlyThisIndex">Only machines with this network index</param>
        /// <returns>Uri or null if not available</returns>
        public Uri FindGroupedEndpoint(string serviceType, NetworkComponentType componentType, MachineRank[] onlyTheseRanks, int? onlyThisIndex)
        {
            // Null when we have no network group, in which case no endpoint is returned.
            var theseMachines = ThisMachineInformationSafeFromChange();
            if (theseMachines != null)
            {
                foreach (var machine in theseMachines)
                {
                    // A null rank array or a null index means no filter on that field. For
                    // example, ranks {A, B} with index 2 accept only machines holding rank A or B
                    // and index 2.
                    if (onlyTheseRanks == null || onlyTheseRanks.Contains(machine.MachineRank))
                    {
                        if (!(onlyThisIndex.HasValue) || onlyThisIndex.Value == machine.NetworkIndex)
                        {
                            // Each candidate costs a live status check inside FindEndpoint. The
                            // first machine in dictionary enumeration order that yields a TCP URI
                            // wins.
                            var uri = FindEndpoint(serviceType, Uri.UriSchemeNetTcp, componentType, machine.IpAddress);
                            if (uri != null) { return (uri); }
                        }
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// No rank or index filter. serviceType.ToString() gives the namespace-qualified type name
        /// used for the lookup, and each machine also costs a live status check.
        /// </summary>
        public IEnumerable<Uri> FindAllGroupedEndpoints(Type serviceType, NetworkComponentType componentType)
        {
            var list = new List<Uri>();
            var theseMachines = ThisMachineInformationSafeFromChange();
            if (theseMachines != null)
            {
                foreach (var machine in theseMachines)
                {
                    var uri = FindEndpoint(serviceType.ToString(), Uri.UriSchemeNetTcp, componentType, machine.IpAddress);
                    if (uri != null) { list.Add(uri); }
                }
            }
            return (list);
        }

        /// <summary>
        /// Get endpoints of type ANY.
        /// </summary>
        /// <param name="serviceType">Service Type</param>
        /// <param name="componentType">Component Type</param>
        /// <returns>List of Uris</returns>
        /// <exception cref="ArgumentNullException">null argument</exception>
        public IEnumerable<Uri> GetAllEndpointsOfTypeForComponent(Type serviceType, NetworkComponentType componentType)
        {
            // No live status check is made here. It returns every URI of every matching service,
            // across all schemes left after the remote named-pipe stripping.
            var list = GetAllServicesOfTypeForComponent(serviceType.ToString(), componentType.ToString());
            var uris = new List<Uri>();
            foreach (var serviceInfo in list) { uris.AddRange(serviceInfo.GetAllUris()); }
            return (uris);
        }

        /// <summary>
        /// Get endpoints of type ANY.
        /// </summary>
        /// <param name="serviceType">Service Type</param>
        /// <param name="componentType">Component Type</param>
        /// <param name="scheme">System.Uri.UriScheme e.g. System.Uri.UriSchemeNetPipe</param>
        /// <returns>List of Uris</returns>
        /// <exception cref="ArgumentNullException">null argument</exception>
        public List<Uri> GetAllEndpointsOfTypeAndSchemeForComponent(string serviceType, string scheme, NetworkComponentType componentType)
        {
            // At most one URI per matching service: GetUri picks the one for the requested scheme,
            // and services without such a URI are skipped.
            var list = GetAllServicesOfTypeForComponent(serviceType, componentType.ToString());
            var uris = new List<Uri>();
            foreach (var serviceInfo in list)
            {
                var uri = serviceInfo.GetUri(scheme);
                if (uri != null) { uris.Add(uri); }
            }
            return (uris);
        }

        /// <summary>
        /// Returns list of IP Addresses of machines providing a given component.
        /// </summary>
        /// <param name="componentType">Component Type of interest</param>
        /// <param name="networkGroup">networkGroup to constrain to</param>
        /// <returns>IEnumerable of strings, each representing an IP Address</returns>
        public IEnumerable<string> FindMachinesProvidingComponentInGivenNetworkGroup(NetworkComponentType componentType, string networkGroup)
        {
            // Group comparison is exact string equality, so passing null matches only entries
            // whose stored group is null.
            var ret = new List<string>();

            lock (_databaseMachines)
            {
                foreach (var kvp in _databaseMachines)
                {
                    if (kvp.Value.NetworkGroup == networkGroup)
                    {
                        if (kvp.Value.HasComponent(componentType.ToString()))
                        {
                            ret.Add(kvp.Key);
                        }
                    }
                }
            }
            return (ret);
        }
        #endregion
        #region private methods
        #region private variables
        /// <summary>
        /// Pause between raising DeliverLocalEndpoints and consuming the delivered list; it is also
        /// the back-off after a failed local cycle.
        /// </summary>
        private const int LocalDiscoveryIntervalMs = 7000;
        /// <summary>
        /// Sleep after each network pass. The find itself takes about five seconds, so passes start
        /// roughly every fifteen seconds plus query time.
        /// </summary>
        public const int NetworkDiscoveryIntervalMs = 10000;

        /// <summary>
        /// How long to wait for the discovery threads to pause before giving up on a reset discovery.
        /// This should be long enough that most threads can complete normally.
        /// </summary>
        private const int ResetDiscoveryWaitTimeoutMs = 30000;
        /// <summary>
        /// Used only as the threshold above which a single GetInformationFromEndpoint call is
        /// logged as slow.
        /// </summary>
        private const int LocalDiscoveryTimeoutIntervalMs = 10000;
        /// <summary>
        /// Keyed by the IP address each peer reports about itself; the dictionary is also the lock
        /// object for every access to it.
        /// </summary>
        private readonly Dictionary<string, MachineInformation> _databaseMachines = new Dictionary<string, MachineInformation>();
        /// <summary>
        /// Information-service URIs waiting to be queried. Announcements and discovery finds fill
        /// it, ProcessAwaitingGetInfo drains it, and it is locked on itself.
        /// </summary>
        private readonly Dictionary<Uri, EndpointDelayInfo> _uriDiscoveryQueue = new Dictionary<Uri, EndpointDelayInfo>();
        /// <summary>
        /// Per-host count of failed information queries, shown by the Bad console command and
        /// cleared on reset.
        /// </summary>
        private readonly Dictionary<string, int> _numTimesGetInformationFailed = new Dictionary<string, int>();
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("NetworkDatabase", SourceLevels.Warning);
        /// <summary>
        /// One cached information-service client per URI; KillClient, orphan purging and reset
        /// remove entries.
        /// </summary>
        private readonly Dictionary<Uri, SimplexManagedClient<IInformationService>> _clientProxyDictionary = new Dictionary<Uri, SimplexManagedClient<IInformationService>>();
        private static readonly Lazy<NetworkDatabase> _instance = new Lazy<NetworkDatabase>();
        private NetworkComponentType _componentType;
        /// <summary>
        /// Network pass counter, incremented at the start of each DiscoverEndpoints. Components
        /// stamped with an older value that were not discovered locally go offline.
        /// </summary>
        private int _discoveryVersion;
        /// <summary>
        /// Local pass counter, incremented once for each endpoint list that is consumed.
        /// </summary>
        private int _localDiscoveryVersion;
        private SingletonManagedService<IInformationService> _informationService;
        private readonly object _localEndpointsLockObject = new object();
        private List<string> _localEndpoints;
        private global::NetworkDatabase.DiscoveryClientManager _discoveryClient = new global::NetworkDatabase.DiscoveryClientManager();
        /// <summary>
        /// ResetDiscovery sets it and the Pause command toggles it; both discovery threads skip
        /// their work while it is true.
        /// </summary>
        private bool _resetDiscoveryInProgress;
        private static readonly SeverityTraceSource _traceInfo = new SeverityTraceSource("NetworkDatabase(info)", SourceLevels.Information);
        /// <summary>
        /// These two flags are true while a pass is doing work, and ResetDiscovery polls them
        /// before clearing the tables.
        /// </summary>
        private bool _networkDiscoveryRunning;
        private bool _localDiscoveryRunning;
        #endregion
        public NetworkDatabase()
        {
            AddConsoleCommands();
        }
        /// <summary>
        /// Each Fire method raises its event with ?., which reads the delegate once, so a handler
        /// removed at the same moment cannot cause a null call. Handlers run on the raising thread.
        /// </summary>
        private void FireNowDiscoverable(string infoUri)
        {
            NowDiscoverable?.Invoke(this, new NowDiscoverableEventArgs(infoUri));
        }
        private void FireDiscoveryComplete(DiscoveryPassType discoveryPassType)
        {
            DiscoveryComplete?.Invoke(this, new DiscoveryCompleteEventArgs(discoveryPassType));
        }
        private void FireDeliverLocalEndpoints()
        {
            DeliverLocalEndpoints?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Runs ResetDiscovery first so tables built under the old address are gone. It then
        /// announces our information service again so peers re-queue it.
        /// </summary>
        private void OnIpAddressChange(object sender, IpAddressChangeEventArgs e)
        {
            _trace.TraceEvent(TraceEventType.Warning, 0, $"OnIpAddressChange: IP address changed from [{e.OldIpAddress}]" +
                                                         $" to [{e.NewIpAddress}] so resetting discovery.");
            ResetDiscovery();
            _informationService.AnnounceOnline();
        }

        /// <summary>
        /// Generates a full reset of the Network Database.
        /// Useful for when our IP address has changed...
        /// </summary>
        private void ResetDiscovery()
        {
            _traceInfo.TraceEvent(TraceEventType.Information, 0, "ResetDiscovery: Resetting discovery...");

            var resetDiscoveryStart = Environment.TickCount;

            try
            {
                // Setting the flag first makes both threads skip their next pass and cut short the
                // current one at their next check.
                _resetDiscoveryInProgress = true;
                // Polls once a second for up to 30 s. For example, if the network thread is inside
                // its five-second find, the loop ends after about five or six seconds. On timeout
                // a warning is logged and clearing goes ahead anyway.
                while ((_localDiscoveryRunning || _networkDiscoveryRunning) && (Environment.TickCount < resetDiscoveryStart + ResetDiscoveryWaitTimeoutMs))
                {
                    Thread.Sleep(1000);
                }

                var waitTimeMs = Environment.TickCount - resetDiscoveryStart;
                if (_localDiscoveryRunning || _networkDiscoveryRunning)
                {
                    _trace.TraceEvent(TraceEventType.Warning, 0, $"ResetDiscovery: Timed out waiting for discovery to pause after {waitTimeMs}mS: " +
                                                                 $"Local discovery: [{(_localDiscoveryRunning ? "Running" : "Paused")}] " +
                                                                 $"Network discovery: [{(_networkDiscoveryRunning ? "Running" : "Paused")}]");
                }
                else
                {
                    _traceInfo.TraceEvent(TraceEventType.Information, 0, $"ResetDiscovery: Waiting for discovery to pause took {waitTimeMs}mS.");
                }

                var clearStart = Environment.TickCount;
                // The queue, machines and failure counts are each cleared under their own lock.
                // Clients are then closed one by one while holding both the dictionary lock and
                // that client's ClientLock.
                lock (_uriDiscoveryQueue) { _uriDiscoveryQueue.Clear(); }
                lock (_databaseMachines) { _databaseMachines.Clear(); }
                lock (_numTimesGetInformationFailed) { _numTimesGetInformationFailed.Clear(); }
                lock (_clientProxyDictionary)
                {
                    foreach (var clientProxyKvp in _clientProxyDictionary)
                    {
                        try
                        {
                            lock (clientProxyKvp.Value.ClientLock)
                            {
                                clientProxyKvp.Value.Close();
                            }
                        }
                        catch (Exception e)
                        {
                            _trace.TraceEvent(TraceEventType.Error, 0, $"ResetDiscovery: Error closing client: {e}");
                        }
                    }

                    _clientProxyDictionary.Clear();
                }

                // Drops the UDP discovery client so the next pass builds a fresh one.
                _discoveryClient.KillDiscoveryClient();
                waitTimeMs = Environment.TickCount - clearStart;
                _traceInfo.TraceEvent(TraceEventType.Information, 0, $"ResetDiscovery: Clearing data took {waitTimeMs}mS.");
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, $"ResetDiscovery: Got exception resetting discovery: {e}");

                // Rethrows only when the process is set to terminate on unhandled exceptions;
                // otherwise the reset may be left partial and discovery resumes.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Always cleared, even after a failure, so the threads resume; this also ends a
                // pause set from the console.
                _resetDiscoveryInProgress = false;
            }

            _traceInfo.TraceEvent(TraceEventType.Information, 0, $"ResetDiscovery: Resetting discovery took {Environment.TickCount - resetDiscoveryStart}mS.");
        }
        /// <summary>
        /// Any change in a managed service's state re-announces the information service if it is
        /// open and available, so peers re-query our service list.
        /// </summary>
        private void OnServiceStateChanged(object sender, EventArgs eventArgs)
        {
            if (_informationService != null && _informationService.ServiceAvailable)
            {
                _informationService.AnnounceOnline();
            }
        }
        /// <summary>
        /// Queues the announced address for the next network pass instead of querying it inside the
        /// WCF callback. Unlike discovery finds, announced URIs of any scheme are queued.
        /// Exceptions are logged and not passed back to WCF.
        /// </summary>
        private void OnAnnounceOnline(object sender, AnnouncementEventArgs e)
        {
            try
            {
                if (e.EndpointDiscoveryMetadata.ContainsContract(typeof(IInformationService)))
                {
                    SaveUriFoundByAnnounceMessage(e.EndpointDiscoveryMetadata.Address.Uri, "Got Hello");
                }

                if (_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Console.WriteLine("Got Hello from:");
                    e.EndpointDiscoveryMetadata.Show("    ");
                }
            }
            catch (Exception exception)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, $"OnHello: Got exception {exception}");
            }
        }
        /// <summary>
        /// Bye announcements are ignored; components go offline only through failed queries or
        /// missed passes.
        /// </summary>
        private void OnAnnounceOffline(object sender, AnnouncementEventArgs e) { }
        /// <summary>
        /// Copies the endpoint's binding into a CustomBinding. If that contains a UDP transport,
        /// NoReplyListenerBindingElement is inserted just before the last element, the transport;
        /// without one the endpoint keeps its original binding.
        /// </summary>
        private static void MangleCustomBinding(ServiceEndpoint endpoint)
        {
            var binding = new CustomBinding(endpoint.Binding);
            var udpElement = binding.Elements.Find<UdpTransportBindingElement>();
            if (udpElement != null)
            {
                binding.Elements.Insert(binding.Elements.Count - 1, new NoReplyListenerBindingElement());
                endpoint.Binding = binding;
            }
        }
        /// <summary>
        /// Find-or-add under the table lock. Monitor locks are re-entrant, so
        /// GotInformationFromEndpoint can call this while already holding _databaseMachines.
        /// </summary>
        private MachineInformation AllocateMachineEntry(string ipAddress)
        {
            lock (_databaseMachines)
            {
                _databaseMachines.TryGetValue(ipAddress, out var machineInformation);
                if (machineInformation == null)
                {
                    machineInformation = new MachineInformation(ipAddress);
                    _databaseMachines.Add(ipAddress, machineInformation);
                }
                return machineInformation;
            }
        }

        // ReSharper disable once TooManyArguments
        private void GotInformationFromEndpoint(string machineName, string ipAddress, int version, string componentType, List<ServiceInformation> availableServices, string userName, string networkGroup, int networkIndex, bool partOfMainControlSurface, string softwareVersion, MachineRank machineRank, string reason, bool discoveredOnLocalDiscoveryPass, int getInformationTimeTakenMs, bool? weDoKnowAboutThem)
        {
            // Writes one query's results into the table and marks the component online. A blank
            // user name or group does not overwrite earlier values, so a peer too old to report
            // them keeps what was stored before.
            lock (_databaseMachines)
            {
                var machineInformation = AllocateMachineEntry(ipAddress);

                machineInformation.MachineName = machineName;
                if (!string.IsNullOrWhiteSpace(userName)) { machineInformation.UserName = userName; }
                if (!string.IsNullOrWhiteSpace(networkGroup)) { machineInformation.NetworkGroup = networkGroup; }
                machineInformation.NetworkIndex = networkIndex;
                machineInformation.PartOfMainControlSurface = partOfMainControlSurface;
                machineInformation.MachineRank = machineRank;
                var componentInformation = machineInformation.FindOrCreateComponentInformation(componentType);

                componentInformation.DiscoveryVersion = version;
                componentInformation.LastContactTicks = Environment.TickCount;
                componentInformation.AvailableServices = availableServices;
                componentInformation.SoftwareVersion = softwareVersion;
                componentInformation.LastUpdatedBy = reason;
                // A local hit sets DiscoveredLocally and nothing here clears it. From then on,
                // only local passes age that entry out until a reset rebuilds the table.
                if (discoveredOnLocalDiscoveryPass)
                {
                    componentInformation.DiscoveredLocally = true;
                    componentInformation.DiscoveredOnLocalPass = _localDiscoveryVersion;
                }
                else
                {
                    componentInformation.DiscoveredOnPass = _discoveryVersion;
                }
                componentInformation.TimeTakenToGetInformation = getInformationTimeTakenMs;
                // Keeps a running maximum: readings of 40, 900 and 120 ms leave Max at 900.
                if (getInformationTimeTakenMs > componentInformation.MaxTimeTakenToGetInformation)
                {
                    componentInformation.MaxTimeTakenToGetInformation = getInformationTimeTakenMs;
                }
                // The argument holds the peer's answer about whether it knows us, and it is stored
                // as KnowsAboutUs.
                componentInformation.KnowsAboutUs = weDoKnowAboutThem;
                componentInformation.SetOnline(reason);
            }
        }
        /// <summary>
        /// Returns the cached client for the address, or creates one with TCP and named-pipe
        /// bindings, both without security and with four-second timeouts. Each call to an
        /// unresponsive peer therefore fails after about four seconds. A creation failure returns
        /// null and caches nothing, so the next request tries again.
        /// </summary>
        private SimplexManagedClient<IInformationService> GetCachedClient(Uri address)
        {
            lock (_clientProxyDictionary)
            {
                if (_clientProxyDictionary.TryGetValue(address, out SimplexManagedClient<IInformationService> client)) { return (client); }

                try
                {
                    client = new SimplexManagedClient<IInformationService>(address,
                                                                           false,
                                                                           new Binding[]
                                                                           {
                                                                               new NetTcpBinding {Security = {Mode = SecurityMode.None}, SendTimeout = TimeSpan.FromSeconds(4), ReceiveTimeout = TimeSpan.FromSeconds(4), OpenTimeout = TimeSpan.FromSeconds(4), CloseTimeout = TimeSpan.FromSeconds(4)},
                                                                               new NetNamedPipeBinding {Security = {Mode = NetNamedPipeSecurityMode.None}, SendTimeout = TimeSpan.FromSeconds(4), ReceiveTimeout = TimeSpan.FromSeconds(4), OpenTimeout = TimeSpan.FromSeconds(4), CloseTimeout = TimeSpan.FromSeconds(4)}
                                                                           });
                }
                catch (Exception e)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, $"GetClient: Error creating client for address {address} was: {e}");

                    return (null);
                }

                _clientProxyDictionary.Add(address, client);
                return (client);
            }
        }
        /// <summary>
        /// Closes the client under its ClientLock and removes the entry even if Close throws, so
        /// the next GetCachedClient for that address builds a new client.
        /// </summary>
        private void KillClient(Uri address)
        {
            lock (_clientProxyDictionary)
            {
                if (_clientProxyDictionary.TryGetValue(address, out SimplexManagedClient<IInformationService> client))
                {
                    try
                    {
                        lock (client.ClientLock)
                        {
                            client.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        _trace.TraceEvent(TraceEventType.Error, 0, $"KillClient: Error closing client: {e}");
                    }
                    _clientProxyDictionary.Remove(address);
                }
            }
        }

        /// <summary>
        /// Closes cached clients of one scheme whose URI is not in the latest endpoint list, such
        /// as a TCP client for a host missing from the last find. Matches are snapshotted under the
        /// lock and killed afterwards, because KillClient takes the same lock and removes from this
        /// dictionary.
        /// </summary>
        private void PurgeOrphanedClientsForScheme(IEnumerable<Uri> endpointsForScheme, string scheme)
        {
            var thisScheme = scheme;
            ReadOnlyObservableCollection<KeyValuePair<Uri, SimplexManagedClient<IInformationService>>> list;
            lock (_clientProxyDictionary)
            {
                list = _clientProxyDictionary.Where(delegate(KeyValuePair<Uri, SimplexManagedClient<IInformationService>> kvp)
                                                    {
                                                        if (kvp.Key.Scheme == thisScheme)
                                                        {
                                                            if (!endpointsForScheme.Contains(kvp.Key))
                                                            {
                                                                return (true);
                                                            }
                                                        }
                                                        return (false);
                                                    }).BuildReadOnlyObservableCollection();
            }

            foreach (var clientProxyKvp in list)
            {
                if (_trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    _trace.TraceEvent(TraceEventType.Information, 0, $"PurgeOrphanedClientsForScheme: Remove orphan {scheme} endpoint \"{clientProxyKvp.Value}\"");
                }

                KillClient(clientProxyKvp.Key);
            }
        }

        /// <summary>
        /// Returns true if information (version or above) is available, false otherwise.
        /// </summary>
        /// <param name="endpoint">The endpoint to use</param>
        /// <param name="reason">The reason we're doing this</param>
        /// <param name="localDiscovery">Whether this is part of a local discovery pass</param>
        /// <returns>True if information was retrieved</returns>
        private bool GetInformationFromEndpoint(Uri endpoint, string reason, bool localDiscovery)
        {
            // Holds the start tick until the end, where it becomes the elapsed time; the early
            // returns skip that timing warning.
            var getInformationTimeTakenMs = Environment.TickCount;

            _trace.TraceEvent(TraceEventType.Verbose, 0, $"GetInformationFromEndpoint: Endpoint \"{endpoint}\" reason {reason}");

            var ret = false;

            var client = GetCachedClient(endpoint);
            try
            {
                if (client != null)
                {
                    // Locking the client object serialises whole query sequences per endpoint.
                    // ClientLock is the lock that KillClient and ResetDiscovery take around Close.
                    lock (client)
                    {
                        if (client.ConnectedOk)
                        {
                            // Start of the time reported as TimeTakenToGetInformation; it includes
                            // the version call and every follow-up call.
                            var asked = Environment.TickCount;
                            int version;
                            try
                            {
                                lock (client.ClientLock)
                                {
                                    version = client.Client.InformationVersion();
                                }
                            }
                            catch (Exception exception)
                            {
                                _trace.TraceEvent(TraceEventType.Information, 0, $"GetInformationFromEndpoint: Failed to get version for endpoint with address {endpoint} because {exception.Message}");

                                // A failed version call drops the client. For TCP it also removes
                                // every queued URI for that host and counts a failure against it.
                                KillClient(endpoint);

                                if (endpoint.Scheme == Uri.UriSchemeNetTcp)
                                {
                                    TakeUriOffQueue(endpoint);
                                    RemoveDiscoveredMachinesByIpAddress(endpoint.Host);
                                }

                                return (false);
                            }

                            // A version below 1, such as the 0 that a failing InformationVersion
                            // returns, gives up without dropping the client.
                            if (version >= 1)
                            {
                                try
                                {
                                    var machineName = "";
                                    var ipAddress = "";
                                    var componentType = "";
                                    List<ServiceInformation> availableServices;

                                    // Defaults for fields a peer's version is too old to report:
                                    // index 1, not part of the main control surface, rank Unknown,
                                    // blank text, and no answer about us.
                                    var index = 1;
                                    var part = false;
                                    var softwareVersion = "";
                                    var machineRank = MachineRank.Unknown;

                                    var userName = "";
                                    var networkGroup = "";

                                    var knowsAboutMe = default(bool?);

                                    lock (client.ClientLock)
                                    {
                                        ipAddress = client.Client.IpAddress();
                                        componentType = client.Client.ComponentType();
                                        machineName = client.Client.MachineName();
                                        availableServices = client.Client.AvailableServices();
                                        // Each threshold adds the operations that exist from that
                                        // version on. A version-6 peer, for instance, is asked for
                                        // user name, group, index, control-surface flag and
                                        // software version, while rank keeps its default and the
                                        // answer about us stays null.
                                        if (version >= 2)
                                        {
                                            userName = client.Client.UserName();
                                        }

                                        if (version >= 5)
                                        {
                                            networkGroup = client.Client.NetworkGroup();
                                        }

                                        if (version >= 6)
                                        {
                                            index = client.Client.NetworkIndex();
                                            part = client.Client.PartOfMainControlSurface();
                                            softwareVersion = client.Client.SoftwareVersion();
                                        }

                                        if (version >= 7)
                                        {
                                            var s = client.Client.MachineRank();
                                            if (!Enum.TryParse(s, out machineRank))
                                            {
                                                _trace.TraceEvent(TraceEventType.Verbose, 0, $"GetInformationFromEndpoint: Unknown machine rank \"{s}\" for machine \"{ipAddress}\"");
                                            }
                                        }

                                        if (version >= 8)
                                        {
                                            // Asks the peer whether it knows our main IP with our
                                            // component type, the same question this process
                                            // answers through KnowsAboutThisMachineAndComponent.
                                            knowsAboutMe = client.Client.KnowsAboutThisMachineAndComponent(Singleton<HostNetworkInfo>.Instance.GetMainIpAddress(), ComponentType.ToString());
                                        }
                                    }

                                    // The table is updated, and true returned, only when every
                                    // call above succeeded.
                                    GotInformationFromEndpoint(machineName, ipAddress, version, componentType, availableServices, userName, networkGroup, index, part, softwareVersion, machineRank, reason, localDiscovery, Environment.TickCount - asked, knowsAboutMe);

                                    ret = true;
                                }
                                catch (Exception exception)
                                {
                                    _trace.TraceEvent(TraceEventType.Information, 0, $"GetInformationFromEndpoint: Failed to get information from endpoint with address {endpoint} because {exception.Message}");

                                    KillClient(endpoint);

                                    if (endpoint.Scheme == Uri.UriSchemeNetTcp)
                                    {
                                        TakeUriOffQueue(endpoint);
                                        RemoveDiscoveredMachinesByIpAddress(endpoint.Host);
                                    }
                                }
                            }
                            else
                            {
                                return (false);
                            }
                        }
                        else
                        {
                            // A client that is not connected is handled like a failed call: it is
                            // dropped, and for TCP its host's queued URIs are removed and a
                            // failure is counted.
                            _trace.TraceEvent(TraceEventType.Warning, 0, $"GetInformationFromEndpoint: Failed to use client to communicate with address {endpoint}.");

                            KillClient(endpoint);

                            if (endpoint.Scheme == Uri.UriSchemeNetTcp)
                            {
                                TakeUriOffQueue(endpoint);
                                RemoveDiscoveredMachinesByIpAddress(endpoint.Host);
                            }
                        }
                    }
                }
                else
                {
                    // No client could be made. Nothing is dropped or counted, and the next attempt
                    // tries to create the client again.
                    _trace.TraceEvent(TraceEventType.Information, 0, $"GetInformationFromEndpoint: Could not make client for {endpoint}");
                }
            }
            catch (Exception exception)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, $"GetInformationFromEndpoint: Unexpected Exception {exception}");
            }
            getInformationTimeTakenMs = Environment.TickCount - getInformationTimeTakenMs;
            // Warns when a single query took over ten seconds in total, including client creation.
            if (getInformationTimeTakenMs > LocalDiscoveryTimeoutIntervalMs)
            {
                _trace.TraceEvent(TraceEventType.Warning, 0, $"GetInformationFromEndpoint: Getting information from {endpoint} took {getInformationTimeTakenMs}mS.");
            }

            return (ret);
        }
        /// <summary>
        /// A URI already waiting only has its sighting count raised. Its AddTime stays at the first
        /// sighting, so it keeps its place in the oldest-first order.
        /// </summary>
        private void SaveUriFoundByAnnounceMessage(Uri endpoint, string reason)
        {
            var uriDiscoveryQueue = _uriDiscoveryQueue;
            lock (uriDiscoveryQueue)
            {
                // Don't need to consult clients table - we're just about to GetInformation for up-to-date version.
                if (uriDiscoveryQueue.ContainsKey(endpoint))
                {
                    uriDiscoveryQueue[endpoint].Increment();
                }
                else
                {
                    uriDiscoveryQueue.Add(endpoint, new EndpointDelayInfo(endpoint, reason));
                }
            }
        }
        /// <summary>
        /// Only counts the failure for the host; no table entry is removed here.
        /// </summary>
        private void RemoveDiscoveredMachinesByIpAddress(string ipAddress)
        {
            lock (_numTimesGetInformationFailed)
            {
                if (_numTimesGetInformationFailed.ContainsKey(ipAddress))
                {
                    _numTimesGetInformationFailed[ipAddress]++;
                }
                else
                {
                    _numTimesGetInformationFailed.Add(ipAddress, 1);
                }
            }
        }
        /// <summary>
        /// Acts only when given a TCP URI, and then removes every queued URI on that host, whatever
        /// its scheme. Values are copied with ToList first, because removing from a dictionary
        /// while enumerating it throws.
        /// </summary>
        private void TakeUriOffQueue(Uri endpoint)
        {
            if (endpoint.Scheme == Uri.UriSchemeNetTcp)
            {
                var endpointHostName = endpoint.Host;
                lock (_uriDiscoveryQueue)
                {
                    foreach (var endpointDelayInfo in _uriDiscoveryQueue.Values.ToList().Where(endpointDelayInfo => endpointDelayInfo.InfoUri.Host == endpointHostName))
                    {
                        _uriDiscoveryQueue.Remove(endpointDelayInfo.InfoUri);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the whole queue at once and clears it, so announcements arriving during processing
        /// wait for the next pass. Each round picks one URI by priority and queries it as a
        /// non-local lookup.
        /// </summary>
        private void ProcessAwaitingGetInfo()
        {
            List<EndpointDelayInfo> uriDiscoveryQueueCopy = null;
            lock (_uriDiscoveryQueue)
            {
                if (_uriDiscoveryQueue.Count > 0)
                {
                    // Copy the queue then clear it
                    uriDiscoveryQueueCopy = _uriDiscoveryQueue.Values.ToList();
                    _uriDiscoveryQueue.Clear();
                }
            }
            if (uriDiscoveryQueueCopy != null)
            {
                // Stops as soon as a reset begins; URIs left in the copy are dropped, not
                // re-queued.
                while ((uriDiscoveryQueueCopy.Count > 0) && (!_resetDiscoveryInProgress)) // Actually Discovery should be off as well by now, but we'll check anyway
                {
                    try
                    {
                        EndpointDelayInfo nextUntried;

                        // Start by filtering by netpipe URIs.
                        var netPipeUriDiscoveryList = uriDiscoveryQueueCopy.Where(x => x.InfoUri.Scheme == Uri.UriSchemeNetPipe).ToList();
                        // Priority example: a remote TCP URI added at tick 100, a TCP URI on our
                        // own host added at tick 200 and a pipe URI added at tick 300 are tried in
                        // this order: the pipe, then our own host, then the remote one.
                        if (netPipeUriDiscoveryList.Any())
                        {
                            var localDiscoveryUriOrder = netPipeUriDiscoveryList.OrderBy(x => x.AddTime);
                            nextUntried = localDiscoveryUriOrder.FirstOrDefault();
                        }
                        else
                        {
                            nextUntried = null;
                        }

                        // Then URIs on our own machine.
                        if (nextUntried == null)
                        {
                            var ourMachinesUriDiscoveryList = uriDiscoveryQueueCopy.Where(x => x.InfoUri.Host == Singleton<HostNetworkInfo>.Instance.GetMainIpAddress()).ToList();
                            if (ourMachinesUriDiscoveryList.Any())
                            {
                                var localDiscoveryUriOrder = ourMachinesUriDiscoveryList.OrderBy(x => x.AddTime);
                                nextUntried = localDiscoveryUriOrder.FirstOrDefault();
                            }
                        }

                        // Otherwise the oldest URI in the queue.
                        if (nextUntried == null)
                        {
                            var orderedList = uriDiscoveryQueueCopy.OrderBy(x => x.AddTime);
                            nextUntried = orderedList.FirstOrDefault();
                        }

                        if (nextUntried != null)
                        {
                            // Removing the chosen entry is what makes the loop shrink, so if
                            // removal fails the loop stops instead of spinning.
                            if (!uriDiscoveryQueueCopy.Remove(nextUntried))
                            {
                                _trace.TraceEvent(TraceEventType.Error, 0, $"ProcessAwaitingGetInfo: Failed to remove URI to process!");
                                break;
                            }
                            if (!GetInformationFromEndpoint(nextUntried.InfoUri, nextUntried.Reason, false))
                            {
                                if (nextUntried.InfoUri.Scheme == Uri.UriSchemeNetTcp)
                                {
                                    // A failed TCP query discards the rest of that host's URIs
                                    // from this batch, so an unresponsive host costs one timeout
                                    // per pass rather than one per URI.
                                    uriDiscoveryQueueCopy.RemoveAll(x => x.InfoUri.Host == nextUntried.InfoUri.Host);
                                }
                            }
                        }
                        else
                        {
                            _trace.TraceEvent(TraceEventType.Error, 0, $"ProcessAwaitingGetInfo: Failed to find URI to process!");
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception ends the batch, and the rest of the copy is discarded.
                        _trace.TraceEvent(TraceEventType.Error, 0, $"ProcessAwaitingGetInfo: Exception {exception}");
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// One network pass: bump the pass counter, run a WS-Discovery find for the
        /// information-service contract and queue the TCP results. It then queries everything
        /// queued, including URIs queued by announcements since the last pass.
        /// </summary>
        private void DiscoverEndpoints()
        {
            _trace.TraceEvent(TraceEventType.Verbose, 0, "DiscoverEndpoints: Discovering endpoints...");

            // Incremented before any query, so every component refreshed in this pass, including
            // over TCP by CheckOnlineStatus, carries the new stamp.
            _discoveryVersion++;

            FindResponse findResponse = null;
            try
            {
                var dc = _discoveryClient.GetDiscoveryClient();
                var fc = new FindCriteria(typeof(IInformationService)) {Duration = TimeSpan.FromSeconds(5)};
                // Blocks for the five-second find duration while replies are collected.
                findResponse = dc.Find(fc);
            }
            catch (TargetInvocationException targetInvocationException)
            {
                try
                {
                    // Logs the innermost message when two nested causes exist; the inner catch
                    // guards the summarising itself.
                    if (targetInvocationException.InnerException?.InnerException != null)
                    {
                        _trace.TraceEvent(TraceEventType.Warning, 0, $"DiscoverEndpoints: Discovery failed with: \"{targetInvocationException.InnerException.InnerException.Message}\"");
                    }
                    else
                    {
                        _trace.TraceEvent(TraceEventType.Error, 0, $"DiscoverEndpoints: Discovery failed with TargetInvocationException: {targetInvocationException}");
                    }
                }
                catch
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, $"DiscoverEndpoints: Discovery failed with TargetInvocationException (failed to summarise): {targetInvocationException}");
                }

                // Every failed find throws away the discovery client, so the next pass builds a
                // new one.
                _discoveryClient.KillDiscoveryClient();
            }
            catch (Exception exception)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, $"DiscoverEndpoints: Discovery failed with: {exception}");
                _discoveryClient.KillDiscoveryClient();
            }

            // An empty or failed find leaves existing TCP clients alone; only a non-empty result
            // purges clients whose URIs were not found.
            if (findResponse != null && findResponse.Endpoints.Any())
            {
                if (!_resetDiscoveryInProgress) // Check that reset discovery hasn't been called since
                {
                    PurgeOrphanedClientsForScheme(findResponse.Endpoints.Select(x => x.Address.Uri).ToList(), Uri.UriSchemeNetTcp);
                    foreach (var endpointDiscoveryMetadata in findResponse.Endpoints)
                    {
                        _trace.TraceEvent(TraceEventType.Verbose, 0, $"DiscoverEndpoints: Found IInformationService endpoint {endpointDiscoveryMetadata.Address}");
                        if (endpointDiscoveryMetadata.Address.Uri.Scheme == Uri.UriSchemeNetTcp)
                        {
                            SaveUriFoundByAnnounceMessage(endpointDiscoveryMetadata.Address.Uri, "Discovered");
                        }
                    }
                }
            }
            // The queue is processed even when the find failed, so announced URIs are still
            // queried.
            if (!_resetDiscoveryInProgress) // Actually Discovery should be off as well by now, but we'll check anyway
            {
                ProcessAwaitingGetInfo();
            }
        }
        /// <summary>
        /// Pass 5, for example, marks offline any network-discovered component whose last stamp is
        /// 4 or lower. Components discovered locally are left to the local pass.
        /// </summary>
        private void ForgetComponentsNotDiscovered()
        {
            lock (_databaseMachines)
            {
                foreach (var machinesKvp in _databaseMachines)
                {
                    foreach (var component in machinesKvp.Value.GetComponents())
                    {
                        if (!component.DiscoveredLocally && component.DiscoveredOnPass < _discoveryVersion)
                        {
                            component.SetOffline("Not Discovered");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Body of the network thread: each cycle runs a pass unless a reset or pause is active,
        /// then sleeps ten seconds. The running flag is set inside the try and cleared in the
        /// finally, so ResetDiscovery's wait sees the pass end even when it throws.
        /// </summary>
        private void NetworkDiscovery()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                if (!_resetDiscoveryInProgress) // No point in discovering network info if reset discovery is in progress, reset discovery is about to start.
                {
                    try
                    {
                        _networkDiscoveryRunning = true;
                        var discoveryStart = Environment.TickCount;

                        DiscoverEndpoints();
                        // Checks are repeated between steps, so a reset started mid-pass skips
                        // ageing out components and raising DiscoveryComplete for data just
                        // cleared.
                        if (!_resetDiscoveryInProgress) // Check that reset discovery hasn't been called since
                        {
                            ForgetComponentsNotDiscovered();
                            if (!_resetDiscoveryInProgress) // Check that reset discovery hasn't been called since
                            {
                                FireDiscoveryComplete(DiscoveryPassType.Network);
                            }
                        }

                        _trace.TraceEvent(TraceEventType.Information, 0, $"Discovery: Network discovery took {Environment.TickCount - discoveryStart}");
                    }
                    catch (Exception exception)
                    {
                        _trace.TraceEvent(TraceEventType.Error, 0, $"Discover: Exception during network discovery: {exception}");
                    }
                    finally
                    {
                        _networkDiscoveryRunning = false;
                    }
                }

                Thread.Sleep(NetworkDiscoveryIntervalMs);
            }
        }

        /// <summary>
        /// Body of the local thread. Each cycle asks for local endpoints through
        /// DeliverLocalEndpoints, sleeps seven seconds so the answer can arrive, then consumes
        /// whatever list InformLocalEndpoints stored.
        /// </summary>
        private void LocalDiscovery()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    if (_resetDiscoveryInProgress) // No point in discovering local info if reset discovery is in progress, reset discovery is about to begin.
                    {
                        Thread.Sleep(LocalDiscoveryIntervalMs);
                    }
                    else
                    {
                        FireDeliverLocalEndpoints();

                        Thread.Sleep(LocalDiscoveryIntervalMs);

                        // Check shutdown *after* operation that may have taken some time
                        if (!LifetimeManagement.ApplicationHasBegunShuttingDown && !_resetDiscoveryInProgress) // Check that reset discovery hasn't been called since
                        {
                            // Marked running only after the sleep, so a reset waiting on this flag
                            // does not have to wait out the sleep.
                            _localDiscoveryRunning = true;
                            List<string> localEndpoints = null;
                            lock (_localEndpointsLockObject)
                            {
                                if (_localEndpoints != null)
                                {
                                    if (_localEndpoints.Count > 0)
                                    {
                                        // Copies the list and clears the field under the lock, so
                                        // a concurrent InformLocalEndpoints call lands in the next
                                        // cycle rather than changing the list being iterated.
                                        localEndpoints = new List<string>(_localEndpoints);
                                        _localEndpoints = null;
                                    }
                                    else
                                    {
                                        _trace.TraceEvent(TraceEventType.Error, 0, "LocalDiscovery: Local information endpoint list was empty.");
                                    }
                                }
                                else
                                {
                                    _trace.TraceEvent(TraceEventType.Error, 0, "LocalDiscovery: Failed to get local information endpoints.");
                                }
                            }
                            if (localEndpoints != null)
                            {
                                // Close clients for named pipe endpoints no longer reported.
                                PurgeOrphanedClientsForScheme(localEndpoints.Select(x => new Uri(x)).ToList(), Uri.UriSchemeNetPipe);
                                // Incremented after purging and before querying, so every endpoint
                                // that answers in this pass carries the new local stamp.
                                _localDiscoveryVersion++;
                                foreach (var endpoint in localEndpoints)
                                {
                                    try
                                    {
                                        // Failures are handled inside GetInformationFromEndpoint.
                                        // A named-pipe failure drops the client but, unlike a TCP
                                        // failure, does not clear the host from the queue.
                                        GetInformationFromEndpoint(new Uri(endpoint), "DiscoveredLocally", true);
                                    }
                                    catch (Exception exception)
                                    {
                                        _trace.TraceEvent(TraceEventType.Error, 0, $"LocalDiscovery: Got exception getting information from" +
                                                                                   $" endpoint {endpoint}: {exception}");
                                    }
                                }

                                ForgetNonLocalComponentsNotDiscoveredLocally();
                                FireDiscoveryComplete(DiscoveryPassType.Local);
                            }

                            _localDiscoveryRunning = false;
                        }
                    }
                }
                catch (Exception exception)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, $"LocalDiscovery: Unexpected exception during local discovery: {exception}");

                    // Rethrows only when the process terminates on unhandled exceptions; otherwise
                    // it backs off one interval before the next cycle.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }

                    Thread.Sleep(LocalDiscoveryIntervalMs);
                }
                finally
                {
                    _localDiscoveryRunning = false;
                }
            }
        }

        /// <summary>
        /// Ages out only components that were ever discovered locally. With the local counter at
        /// 12, such a component last stamped 11 is set offline; network-only components are
        /// untouched.
        /// </summary>
        private void ForgetNonLocalComponentsNotDiscoveredLocally()
        {
            lock (_databaseMachines)
            {
                foreach (var machinesKvp in _databaseMachines)
                {
                    foreach (var component in machinesKvp.Value.GetComponents())
                    {
                        if (component.DiscoveredLocally)
                        {
                            if (component.DiscoveredOnLocalPass < _localDiscoveryVersion)
                            {
                                component.SetOffline("Not Discovered Locally");
                            }
                        }
                    }
                }
            }
        }
        #region Endpoint discovery
        /// <summary>
        /// Linear scan of every component's services for a URI equal to endpoint. It returns null
        /// when none matches or when the owning component's type text is not a NetworkComponentType
        /// name.
        /// </summary>
        public NetworkComponentType? GetNetworkComponentTypeForEndpoint(string serviceType, Uri endpoint)
        {
            lock (_databaseMachines)
            {
                foreach (var machineKvp in _databaseMachines)
                {
                    foreach (var component in machineKvp.Value.GetComponents())
                    {
                        var serviceInformation = component.GetServiceInformationForServiceType(serviceType);
                        if (serviceInformation != null)
                        {
                            foreach (var availableEndpoint in serviceInformation.GetAllUris())
                            {
                                if (availableEndpoint == endpoint)
                                {
                                    if (Enum.TryParse(component.ComponentType, out NetworkComponentType ret))
                                    {
                                        return (ret);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return (null);
        }
        #endregion Endpoint discovery
        private ServiceInformation FindServiceInformationForServiceType(string serviceType, string componentType, string machineIp)
        {
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(machineIp, out var machineInformation))
                {
                    return (machineInformation.GetServiceOfTypeForComponent(serviceType, componentType));
                }
            }

            return (null);
        }
        /// <summary>
        /// Does nothing for an unknown machine; the reason text is passed on to the machine entry.
        /// </summary>
        private void MarkComponentAsOffline(string machineIp, string componentType, string reason)
        {
            lock (_databaseMachines)
            {
                if (_databaseMachines.TryGetValue(machineIp, out var machineInformation))
                {
                    machineInformation.MarkComponentAsOffline(componentType, reason);
                }
            }
        }
        /// <summary>
        /// Re-queries a component's information service live to confirm it is alive. Pipe URIs are
        /// stripped for machines other than ours, since pipes only reach this host. A remaining
        /// pipe URI is tried first as a local lookup, otherwise the TCP URI as a network lookup,
        /// and a failed query marks the component offline.
        /// </summary>
        private bool CheckOnlineStatus(string machineIp, string componentType)
        {
            var foundServiceInformation = FindServiceInformationForServiceType(typeof(IInformationService).ToString(), componentType, machineIp);
            if (foundServiceInformation != null)
            {
                if (machineIp != Singleton<HostNetworkInfo>.Instance.GetMainIpAddress()) // We can't find our local information endpoint since the machine has no knowledge of our session ( the host is not our client so can can't find our endpoint)
                {
                    foundServiceInformation.RemoveNamedPipeEndpoints();
                }

                // Try NetPipe first
                var netPipeUri = foundServiceInformation.GetUri(Uri.UriSchemeNetPipe);
                if (netPipeUri != null)
                {
                    if (GetInformationFromEndpoint(netPipeUri, "Check LOCAL online status", true)) { return (true); }

                    _trace.TraceEvent(TraceEventType.Warning, 0,
                                      $"CheckOnlineStatus: Marking local component {componentType} on machine" +
                                      $" {machineIp} as offline.");
                    MarkComponentAsOffline(machineIp, componentType, "Check local online status");
                    return (false);
                }

                // Try NetTcp
                var netTcpUri = foundServiceInformation.GetUri(Uri.UriSchemeNetTcp);
                if (netTcpUri != null)
                {
                    if (GetInformationFromEndpoint(netTcpUri, "Check NETWORK online status", false)) { return (true); }

                    _trace.TraceEvent(TraceEventType.Warning, 0,
                                      $"CheckOnlineStatus: Marking component {componentType} on machine" +
                                      $" {machineIp} as offline.");
                    MarkComponentAsOffline(machineIp, componentType, "Check online status");
                    return (false);
                }

                // Information exists but has neither a pipe nor a TCP URI; it falls through to the
                // generic message and reports false.
                _trace.TraceEvent(TraceEventType.Error, 0, "CheckOnlineStatus: Found service information but not IInformationService!");
            }

            _trace.TraceEvent(TraceEventType.Information, 0, $"CheckOnlineStatus: No information available for component {componentType} on machine {machineIp}");

            return (false);
        }
        /// <summary>
        /// Null when we have no network group; otherwise every machine in our group except our own
        /// main IP.
        /// </summary>
        private IEnumerable<MachineInformation> ThisMachineInformationSafeFromChange()
        {
            if (string.IsNullOrWhiteSpace(NetworkGroupManager.Instance.GetNetworkGroup())) { return (null); }
            lock (_databaseMachines)
            {
                return (_databaseMachines.Where(x => x.Value.NetworkGroup == NetworkGroupManager.Instance.GetNetworkGroup() && x.Value.IpAddress != Singleton<HostNetworkInfo>.Instance.GetMainIpAddress()).Select(x => x.Value)).ToList(); // ToList so that database can change but list still safely iterable.
            }
        }
        /// <summary>
        /// Compares the given string exactly with the AbsoluteUri of every URI of every stored
        /// service of that type, after remote pipe stripping; no live query is made.
        /// </summary>
        public bool EndpointIsOnline(string serviceType, string endpoint)
        {
            var list = GetAllServicesOfType(serviceType);
            foreach (var serviceInfo in list)
            {
                foreach (var uri in serviceInfo.GetAllUris())
                {
                    if (uri.AbsoluteUri == endpoint) { return (true); }
                }
            }
            return (false);
        }
        #region console
        /// <summary>
        /// Registers the Database level under the Network level; the long and just switches are
        /// forwarded to the Show calls of the display commands.
        /// </summary>
        private void AddConsoleCommands()
        {
            // Add network discovery commands into command interpreter
            var netCmd = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");

            var swArgs = new Argument[]
                         {
                             new SwitchArgument('l', "long", "Show the long service name"),
                             new SwitchArgument('j', "just", "Just the basic info - no service info")
                         };

            var discCmdLevel = new CmdLevel("Database", "Network Database - Find out what's online!");

            discCmdLevel.AddCmd(new Cmd("ALl", "Show ALL information on machines and components.", CmdShowAll, swArgs));
            discCmdLevel.AddCmd(new Cmd("ONline", "Show just the components which are online.", CmdShowOnline, swArgs));
            discCmdLevel.AddCmd(new Cmd("OFFline", "Show just the components which are offline", CmdShowOffline, swArgs));
            discCmdLevel.AddCmd(new Cmd("My", "Show just my machine and its components", CmdShowMy, swArgs));
            discCmdLevel.AddCmd(new Cmd("Group", "Show all machines in my group", CmdShowGroup, swArgs));
            discCmdLevel.AddCmd(new Cmd("AWaiting", "Show URIs which are awaiting get info", CmdUrisAwaitingInfo));
            discCmdLevel.AddCmd(new Cmd("Bad", "Show bad machines", CmdBadMachines));
            discCmdLevel.AddCmd(new Cmd("Pause", "Pause/restart discovery", CmdDiscoveryPause));
            discCmdLevel.AddCmd(new Cmd("Clients", "List the communication clients we've accumulated here.", CmdClients));
            discCmdLevel.AddCmd(new Cmd("Reset", "Reset Discovery, purging all info a creating a new Discovery Client.", CmdReset));

            netCmd.AddCmd(discCmdLevel);
        }


        private void CmdReset()
        {
            ResetDiscovery();
        }

        /// <summary>
        /// Copies the dictionary so printing can run without holding the table lock; the
        /// MachineInformation objects themselves are shared with the table.
        /// </summary>
        private Dictionary<string, MachineInformation> CopyOfMachinesDatabase()
        {
            lock (_databaseMachines)
            {
                return new Dictionary<string, MachineInformation>(_databaseMachines);
            }
        }

        /// <summary>
        /// Prints only a message when our group is invalid; otherwise it prints the machines whose
        /// group string equals ours, our own included.
        /// </summary>
        private void CmdShowGroup(UserArgumentValues args)
        {
            if (!NetworkGroupManager.Instance.NetworkGroupValid())
            {
                Console.WriteLine($"Not in a Network Group!");
                return;
            }

            Console.WriteLine($"Machines in my Network Group \"{NetworkGroupManager.Instance.GetNetworkGroup()}\"");
            var machines = CopyOfMachinesDatabase();
            foreach (var kvp in machines)
            {
                if (kvp.Value.NetworkGroup == NetworkGroupManager.Instance.GetNetworkGroup())
                {
                    kvp.Value.Show("  ", true, true, args.ArgumentIsPresent("long"), args.ArgumentIsPresent("just"));
                }
            }
        }

        private void CmdShowAll(UserArgumentValues args)
        {
            Console.WriteLine("Machines Database:");
            var machines = CopyOfMachinesDatabase();
            foreach (var kvp in machines)
            {
                kvp.Value.Show("  ", true, true, args.ArgumentIsPresent("long"), args.ArgumentIsPresent("just"));
            }
        }

        private void CmdShowOnline(UserArgumentValues args)
        {
            Console.WriteLine("Online Machines:");
            var machines = CopyOfMachinesDatabase();
            foreach (var kvp in machines)
            {
                // Filters on AnyOnlineComponents while the offline command filters on
                // AnyOfflineComponents, so a machine with both kinds appears in both lists.
                if (kvp.Value.AnyOnlineComponents())
                {
                    kvp.Value.Show("  ", false, true, args.ArgumentIsPresent("long"), args.ArgumentIsPresent("just"));
                }
            }
        }

        private void CmdShowOffline(UserArgumentValues args)
        {
            Console.WriteLine("Offline Machines:");
            var machines = CopyOfMachinesDatabase();
            foreach (var kvp in machines)
            {
                if (kvp.Value.AnyOfflineComponents())
                {
                    kvp.Value.Show("  ", true, false, args.ArgumentIsPresent("long"), args.ArgumentIsPresent("just"));
                }
            }
        }

        private void CmdShowMy(UserArgumentValues args)
        {
            Console.WriteLine("This Machine:");
            var machines = CopyOfMachinesDatabase();
            foreach (var kvp in machines)
            {
                if (kvp.Value.IpAddress == Singleton<HostNetworkInfo>.Instance.GetMainIpAddress())
                {
                    kvp.Value.Show("  ", true, true, args.ArgumentIsPresent("long"), args.ArgumentIsPresent("just"));
                }
            }
        }

        /// <summary>
        /// Snapshot sorted oldest first, the same order ProcessAwaitingGetInfo falls back to.
        /// </summary>
        private void CmdUrisAwaitingInfo()
        {
            List<EndpointDelayInfo> list;
            lock (_uriDiscoveryQueue)
            {
                list = _uriDiscoveryQueue.Values.ToList().OrderBy(x => x.AddTime).ToList();
            }
            Console.WriteLine("URIs Awaiting Get Info:");
            Console.WriteLine();
            foreach (var uriInfo in list)
            {
                Console.WriteLine($"    {uriInfo}");
            }
        }
        /// <summary>
        /// Prints under the lock. Counts come from RemoveDiscoveredMachinesByIpAddress and are
        /// cleared by a reset.
        /// </summary>
        private void CmdBadMachines()
        {
            lock (_numTimesGetInformationFailed)
            {
                if (_numTimesGetInformationFailed.Count == 0)
                {
                    Console.WriteLine("No machines have failed to respond to get info.");
                    return;
                }

                Console.WriteLine("Bad machines which have failed to respond to get info:");
                foreach (var kvp in _numTimesGetInformationFailed)
                {
                    Console.WriteLine($"    Machine \"{kvp.Key}\" failed {kvp.Value} time{(kvp.Value == 1 ? "" : "s")}.");
                }
            }
        }
        /// <summary>
        /// Pauses by toggling the reset flag, so both threads skip passes while paused. Running
        /// Reset during a pause ends it, because ResetDiscovery clears the flag.
        /// </summary>
        private void CmdDiscoveryPause()
        {
            _resetDiscoveryInProgress = !_resetDiscoveryInProgress;
            Console.WriteLine($"Discovery is{(_resetDiscoveryInProgress ? " " : " NOT ")}paused.");
        }
        private void CmdClients()
        {
            lock (_clientProxyDictionary)
            {
                foreach (var clientProxyKvp in _clientProxyDictionary)
                {
                    Console.WriteLine($"Client {clientProxyKvp.Value}");
                }
            }
        }

        #endregion console
        #region inner classes
        /// <summary>
        /// Queue entry that records when a URI was first seen, why it was queued and how many
        /// sightings occurred; Count only appears in ToString.
        /// </summary>
        private class EndpointDelayInfo
        {
            private readonly Uri _infoUri;
            private readonly int _whenAdded;
            private readonly string _reason;
            private int _count;

            public EndpointDelayInfo(Uri infoUri, string reason)
            {
                _infoUri = infoUri;
                _whenAdded = Environment.TickCount;
                _reason = reason;
                Count = 1;
            }
            public void Increment()
            {
                Count++;
            }

            public Uri InfoUri => _infoUri;

            public int AddTime => _whenAdded;

            public string Reason => _reason;

            private int Count
            {
                get => _count;
                set => _count = value;
            }
            public override string ToString()
            {
                return ($"Uri:\"{InfoUri}\" WaitingFor:{Environment.TickCount - AddTime} Reason:\"{Reason}\" Count:{Count}");
            }
        }
        /// <summary>
        /// Placed above the UDP transport of the announcement endpoint. It refuses IReplyChannel
        /// listeners and defers every other channel shape to the elements below, so the host has to
        /// pick another shape. Clone returns the same instance, and every property query gets the
        /// type's default value instead of reaching the elements below.
        /// </summary>
        private class NoReplyListenerBindingElement : BindingElement
        {
            public NoReplyListenerBindingElement() { }

            public override BindingElement Clone()
            {
                return this;
            }

            public override T GetProperty<T>(BindingContext context)
            {
                return default(T);
            }

            public override bool CanBuildChannelListener<TChannel>(BindingContext context)
            {
                if (typeof(TChannel) == typeof(IReplyChannel))
                {
                    return false;
                }
                return (context.CanBuildInnerChannelListener<TChannel>());
            }
        }
        #endregion
        #endregion private methods
    }
}
