namespace PRIRORA.SolraLor.Connections
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Hosts;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.UtilsLib;
    using global::SolraLor;

    #region Classes

    /// <summary>
    /// Service for managing of DCE <see cref="Connection">connections</see>.
    /// </summary>
    public sealed class ConnectionsManager
    {
        #region Static Fields

        /// <summary>
        /// The local trace source.
        /// </summary>
        public static readonly Severity.SeverityTraceSource Trace = NetManager.s_traceSource;

        #endregion

        #region Instance Fields

        /// <summary>
        /// Holds ports opened at run time; they live only in memory and are cleared per host when
        /// that host's id is deallocated.
        /// </summary>
        private readonly DynamicPortsRegistry dynamicPortRegistry;

        /// <summary>
        /// See <see cref="ConnectionRegistered"/>.
        /// </summary>
        private EventHandler<RegistrationEventArgs<ConnectionID>> connectionRegistered;

        /// <summary>
        /// See <see cref="ConnectionToBeDeregistered"/>.
        /// </summary>
        private EventHandler<RegistrationEventArgs<ConnectionID>> connectionToBeDeregistered;

        /// <summary>
        /// See <see cref="ConnectionNetworkStatusSet"/>.
        /// </summary>
        private EventHandler<NetworkStatusEventArgs<ConnectionID>> connectionNetworkStatusSet;

        #endregion

        #region Constructors and Finalizers

        /// <summary>
        /// Subscribes to the domain and host managers once, with no unsubscribe, so this manager
        /// keeps receiving their events for as long as they live.
        /// </summary>
        internal ConnectionsManager()
        {
            this.dynamicPortRegistry = new DynamicPortsRegistry();

            // A domain status change on a host makes every connection ending at that host
            // recompute its rolled-up status.
            CoreComponentsImporter.DomainsManager.DomainNetworkStatusChanged += this.OnDomainNetworkStatusChanged;
            CoreComponentsImporter.HostsManager.HostIDDeallocated += this.OnHostIDDeallocated;
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Shared with the net table provider, so registration here is serialised with any other
        /// code that takes the same lock.
        /// </summary>
        private object RegistrationLock
        {
            get { return CoreComponentsImporter.NetTableProvider.RegistrationLock; }
        }

        private NetTable NetTable
        {
            get { return CoreComponentsImporter.NetTableProvider.NetTable; }
        }

        private DomainsManager DomainsManager
        {
            get { return CoreComponentsImporter.DomainsManager; }
        }

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> containing all of the registered <see cref="Connection"/> instances.
        /// </summary>
        public IEnumerable<Connection> AllConnections
        {
            get { return NetTable.Connections; }
        }

        /// <summary>
        /// Gets the DynamicPortRegistry for the current Net
        /// </summary>
        public DynamicPortsRegistry DynamicPortsRegistry
        {
            get { return this.dynamicPortRegistry; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a <see cref="Connection"/> has been successfully registered in the <see cref="NetManager"/>.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionRegistered
        {
            add { this.connectionRegistered += value; }
            remove { this.connectionRegistered -= value; }
        }

        /// <summary>
        /// Occurs when a <see cref="Connection"/> is about to be de-registered from the <see cref="NetManager"/>.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered
        {
            add { this.connectionToBeDeregistered += value; }
            remove { this.connectionToBeDeregistered -= value; }
        }

        /// <summary>
        /// Fires when a connection's <see cref="Connection.NetStatus"/> changes.
        /// </summary>
        public event EventHandler<NetworkStatusEventArgs<ConnectionID>> ConnectionNetworkStatusSet
        {
            add { this.connectionNetworkStatusSet += value; }
            remove { this.connectionNetworkStatusSet -= value; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Handles the <see cref="DomainsManager.DomainNetworkStatusChanged"/> event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void OnDomainNetworkStatusChanged(object sender, NetworkStatusEventArgs<Address> e)
        {
            // check the domain, if it's a host, poll connections against the host that may have 
            // had a change in network status
            if (e.Id.IsHostID)
            {
                RecomputeConnectionStatusForHost(e.Id.HostID);
            }
        }

        /// <summary>
        /// Handles the <see cref="HostsManager.HostIDDeallocated"/> event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="HostsManager.HostIDDeallocated"/> event args.
        /// </param>
        private void OnHostIDDeallocated(object sender, HostIdAllocationEventArgs e)
        {
            // The host is looked up here; when it is no longer registered as a domain, the
            // connections are matched by the deallocated host id instead.
            var host = GetHostFromHostId(e.HostId);

            if (host != null)
            {
                DeregisterAllConnectionsForHost(host);
                return;
            }

            foreach (Connection connection in this.NetTable.Connections.Where(c => c.TerminatesAtHost(e.HostId)).ToArray())
            {
                this.DeregisterConnection(connection);
            }
        }

        /// <summary>
        /// Passes a connection's network status change on to the <see cref="ConnectionNetworkStatusSet"/> listeners.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void OnConnectionStatusSet(object sender, NetworkStatusEventArgs<ConnectionID> e)
        {
            // Re-raised with this manager as sender, so listeners see the manager rather than the
            // connection.
            if (this.connectionNetworkStatusSet != null)
            {
                this.connectionNetworkStatusSet(this, e);
            }
        }

        /// <summary>
        /// Returns false without raising events when validation or the table insert fails; on
        /// success the order is: table insert, registered event, first status computation, then
        /// subscription to later status changes.
        /// </summary>
        private bool RegisterConnection(Connection connection)
        {
            // Null connections are only asserted against; a null passed through Register reaches
            // ValidateConnection and dereferences.
            PriroraAssert.Assert(connection != null, "connection != null");

            if (!ValidateConnection(connection))
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("{0} failed validation prior to being registered.", connection));
                return false;
            }

            // Validation already rejected duplicates and unknown hosts; the table may still refuse
            // the connection under its own rules.
            bool result = this.NetTable.AddConnection(connection);

            if (result == false)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to add {0} to NetTable.", connection));
                return false;
            }

            // raise the event to provide notify to listener that this connection is registered
            if (this.connectionRegistered != null)
            {
                // Listeners are told before the status is computed, so a handler reading NetStatus
                // here may see a value that ComputeConnectionStatus then overwrites.
                this.connectionRegistered(this, new RegistrationEventArgs<ConnectionID>(connection.NetID));
            }

            // calc the connection
            ComputeConnectionStatus(connection);

            // subscribe to status on the connection
            connection.NetworkStatusChanged += this.OnConnectionStatusSet;
            return true;
        }

        private Host GetHostFromHostId(HostID hostId)
        {
            // Returns null when the address maps to no domain or to a domain that is not a Host.
            return CoreComponentsImporter.DomainsManager.GetDomain(new Address(hostId)) as Host;
        }

        /// <summary>
        /// Applies traverseMethod to the host for hostId, or returns defaultValue when no such host
        /// exists.
        /// </summary>
        private TType Translate<TType>(HostID hostId, Func<Domain, TType> traverseMethod, TType defaultValue = default(TType))
        {
            PriroraAssert.Assert(traverseMethod != null);

            var host = GetHostFromHostId(hostId);

            if (host != null)
            {
                return traverseMethod(host);
            }

            return defaultValue;
        }

        private Host GetHostFromTerminal(Terminal terminal)
        {
            return GetHostFromHostId(terminal.HostID);
        }

        /// <summary>
        /// Rejects a connection whose id is already known, including ids that GetConnection
        /// resolves from dynamic ports, and one whose end hosts A or B are not registered.
        /// </summary>
        private bool ValidateConnection(Connection connection)
        {
            PriroraAssert.Assert(connection != null);

            // prevent a double name registration
            if (GetConnection(connection.NetID) != null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("{0} is already registered.", connection));
                return false;
            }

            // Validate registration by insuring that the connection's hosts are registered
            if (GetHostFromTerminal(connection.NetID.A) == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("{0} references non-registered host \"{1}\".", connection, connection.NetID.A.HostID));
                return false;
            }

            if (GetHostFromTerminal(connection.NetID.B) == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("{0} references non-registered host \"{1}\".", connection, connection.NetID.B.HostID));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always returns true; the unsubscribe comes first so no status event slips out between
        /// the to-be-deregistered event and removal.
        /// </summary>
        private bool DeregisterConnection(Connection connection)
        {
            PriroraAssert.Assert(connection != null);

            // remove the listener from the connection (we don't want to know about status changes 
            // after the registration)
            connection.NetworkStatusChanged -= this.OnConnectionStatusSet;

            // raise event prior to removing connection (listener needs to know connections current status and properties)
            if (this.connectionToBeDeregistered != null)
            {
                this.connectionToBeDeregistered(this, new RegistrationEventArgs<ConnectionID>(connection.NetID));
            }

            // Removal happens after the event so handlers can still find the connection in the
            // table.
            this.NetTable.RemoveConnection(connection.NetID);
            return true;
        }

        private void DeregisterAllConnectionsForHost(Host host)
        {
            PriroraAssert.Assert(host != null);

            // Matches connections by terminating host only, not by hosts they merely pass through.
            var connectionsWithHostId = from connection in this.NetTable.Connections
                                        where connection.TerminatesAtHost(host.Address.HostID)
                                        select connection;

            // Copied to an array because DeregisterConnection removes from NetTable.Connections,
            // which would break a live enumeration.
            foreach (Connection connection in connectionsWithHostId.ToArray())
            {
                this.DeregisterConnection(connection);
            }
        }

        /// <summary>
        /// Update a connections network status
        /// </summary>
        /// <param name="connection"></param>
        private void ComputeConnectionStatus(Connection connection)
        {
            // Each host the connection visits adds one status; a host not registered as a domain
            // counts as Unknown. Coalesce folds them into one value.
            PriroraAssert.Assert(connection != null);

            // create a list of networkStatuses, one per host in the connection.
            var rollUpStatus =
                connection.NetID.VisitedHosts()
                    .Select(
                        hostID =>
                        this.Translate(hostID, domain => domain.NetStatus, NetworkStatus.Unknown))
                    .Coalesce();

            // now that we know the status of all the hosts in the connection, determine the final connection status

            connection.NetStatus = rollUpStatus;
        }

        /// <summary>
        /// Recomputes the network status of all of the <see cref="Connection"/>s that terminate at a certain <see cref="Host"/>.
        /// </summary>
        /// <remarks>
        /// This method is usually called after a host has signaled a status change.
        /// </remarks>
        /// <param name="hostId">
        /// The <see cref="Host"/> for which the connection statuses will be computed.
        /// </param>
        private void RecomputeConnectionStatusForHost(HostID hostId)
        {
            // Only connections that terminate at hostId are recomputed, though
            // ComputeConnectionStatus reads statuses from every visited host.
            var connectionsWithHostId = from connection in this.NetTable.Connections
                                        where connection.TerminatesAtHost(hostId)
                                        select connection;

            // Iterated directly, not copied; ComputeConnectionStatus only sets NetStatus and does
            // not change the table.
            foreach (Connection connection in connectionsWithHostId)
            {
                this.ComputeConnectionStatus(connection);
            }
        }

        /// <inheritdoc />
        public List<Connection> Register(params Connection[] connections)
        {
            lock (this.RegistrationLock)
            {
                // Returns the connections that failed to register; an empty list means all
                // succeeded. Each item is tried even if an earlier one failed.
                return (from connection in connections where !this.RegisterConnection(connection) select connection).ToList();
            }
        }

        /// <inheritdoc />
        public List<ConnectionID> Deregister(params ConnectionID[] connectionIds)
        {
            // Collects ids that were not registered or failed removal; an empty list means every
            // id was removed.
            List<ConnectionID> failedRegistrationNames = new List<ConnectionID>();

            lock (this.RegistrationLock)
            {
                foreach (ConnectionID connectionId in connectionIds)
                {
                    Connection connection = this.GetConnection(connectionId);
                    if (connection == null)
                    {
                        Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Can not de-register {0} (not registered)", connectionId));
                        failedRegistrationNames.Add(connectionId);
                        continue;
                    }

                    if (!this.DeregisterConnection(connection))
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to de-register \"{0}\"", connectionId));
                        failedRegistrationNames.Add(connectionId);
                    }
                }
            }

            return failedRegistrationNames;
        }

        /// <inheritdoc />
        public Connection GetConnection(ConnectionID connectionId)
        {

            // A dynamic-port match is built on every call and takes precedence over a stored
            // connection with the same id.
            return GetDynamicConnection(connectionId) ?? this.NetTable.GetConnection(connectionId);
        }

        /// <summary>
        /// checks if the connectionId uses dynamic ports
        /// and if so create a dynamic connection for those ports
        /// </summary>
        private Connection GetDynamicConnection(ConnectionID connectionId)
        {
            CommunicationsProtocol toProtocol;
            // Both ends must be registered dynamic ports with equal protocols; otherwise null, so
            // the caller falls back to the net table.
            if (!this.DynamicPortsRegistry.GetProtocol(connectionId.From, out toProtocol))
            {
                return null;
            }

            CommunicationsProtocol fromProtocol;
            if (!this.DynamicPortsRegistry.GetProtocol(connectionId.To, out fromProtocol))
            {
                return null;
            }

            // there has to be a match in protocal for a connection
            if (!toProtocol.Equals(fromProtocol))
            {
                return null;
            }

            // Built fresh as a Secondary-rank connection and never added to the net table.
            return toProtocol.BuildConnection(connectionId, RedundancyRank.Backup);
        }

        /// <inheritdoc/>
        public ConnectionID[][] GetConnectionChains(
            HostID hostA,
            HostID hostB,
            Signals dataTypes,
            ushort maxHops = 2)
        {
            // Equal hosts trip the assert, and when asserts do not stop execution, null is
            // returned instead of an empty array.
            PriroraAssert.Assert(hostA != hostB);
            if (hostA == hostB)
            {
                return null;
            }

            // The locator is disposed once the chains are copied out, so the array is materialised
            // inside the using block.
            using (var algorithm = new ConnectionPathFinder(this.NetTable, this.DynamicPortsRegistry, hostA, hostB, dataTypes) { MaxHops = maxHops })
            {
                return algorithm.AllPaths.ToArray();
            }
        }

        #endregion
    }

    /// <summary>
    /// This registry is for dynamic devices or apps to register a port in for commands
    /// that are "poked" at hosts.
    /// </summary>
    /// <remarks>
    /// A unique port can be used on each host or device for registration. These are not
    /// persisted to the netfile and are mostly used for dynamic systems like account managers.
    /// </remarks>
    public sealed class DynamicPortsRegistry
    {
        /// <summary>
        /// Every access is guarded by locking this dictionary; the class does not use a separate
        /// lock object.
        /// </summary>
        private readonly Dictionary<Terminal, CommunicationsProtocol> dynamicPorts = new Dictionary<Terminal, CommunicationsProtocol>();
        private readonly HostsManager hostManager;

        internal DynamicPortsRegistry()
        {
            this.hostManager = CoreComponentsImporter.HostsManager;
            // Subscribes once with no unsubscribe; ports of a deallocated host are dropped by
            // CleanOutPortsForHost.
            this.hostManager.HostIDDeallocated += this.HostManager_HostIDDeallocated;
        }

        /// <summary>
        /// Gets all of the registered dynamic ports
        /// </summary>
        public Terminal[] AllRegisteredDynamicPorts
        {
            get
            {
                lock (this.dynamicPorts)
                {
                    return this.dynamicPorts.Keys.ToArray();
                }
            }
        }

        /// <summary>
        /// Return true if the port is registered
        /// </summary>
        /// <param name="terminal"></param>
        /// <returns></returns>
        public bool PortIsRegistered(Terminal terminal)
        {
            lock (this.dynamicPorts)
            {
                return this.dynamicPorts.ContainsKey(terminal);
            }
        }

        /// <summary>
        /// Get the protocol for the terminal (port)
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetProtocol(Terminal terminal, out CommunicationsProtocol result)
        {
            lock (this.dynamicPorts)
            {
                return this.dynamicPorts.TryGetValue(terminal, out result);
            }
        }

        /// <summary>
        /// Gets all ports that have the same protocol as the port
        /// </summary>
        /// <param name="targetForCompatibility"></param>
        /// <returns></returns>
        public Terminal[] GetAllCompatiblePorts(Terminal targetForCompatibility)
        {
            lock (this.dynamicPorts)
            {
                // get the it's protocol
                CommunicationsProtocol protocol;
                if (!this.dynamicPorts.TryGetValue(targetForCompatibility, out protocol))
                {
                    // Only registered dynamic ports can be matched; any other terminal throws
                    // rather than returning an empty array.
                    throw new ArgumentException("Provided port is not dynamic");
                }

                // find all the rest with the same protocol
                return (from dyanmicPort in this.dynamicPorts
                        where !dyanmicPort.Key.Equals(targetForCompatibility)
                              && dyanmicPort.Value.Equals(protocol)
                        select dyanmicPort.Key).ToArray();
            }
        }

        /// <summary>
        /// Gets all dynamic ports for the given host that are compatible with the protocol provided
        /// </summary>
        public Terminal[] GetDynamicPorts(HostID hostId, CommunicationsProtocol protocol)
        {
            lock (this.dynamicPorts)
            {
                return (from dynamicPort in this.dynamicPorts
                        where dynamicPort.Key.HostID == hostId && dynamicPort.Value.Equals(protocol)
                        select dynamicPort.Key).ToArray();
            }
        }

        /// <summary>
        /// Gets all of the dynamic ports for the host the supports the signals provided
        /// </summary>
        public Terminal[] GetDynamicPorts(HostID hostId, Signals signals)
        {
            lock (this.dynamicPorts)
            {
                return (from dynamicPort in this.dynamicPorts
                        where dynamicPort.Key.HostID == hostId && dynamicPort.Value.SupportedSignals.HasBitFlag(signals)
                        select dynamicPort.Key).ToArray();
            }
        }

        /// <summary>
        /// Register a new port (terminal) for the provided protocol
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="protocol"></param>
        public void Register(Terminal terminal, CommunicationsProtocol protocol)
        {
            lock (this.dynamicPorts)
            {
                // A terminal can hold only one protocol; re-registering throws and names the host
                // that already owns it.
                if (this.dynamicPorts.ContainsKey(terminal))
                {
                    var host = this.hostManager.GetHostById(terminal.HostID);
                    throw new ArgumentException(string.Format("Terminal {0} (protocol {1}) specifies a port that has already been registered against {2}", terminal, protocol, host), "terminal");
                }

                this.dynamicPorts[terminal] = protocol;
            }
        }

        /// <summary>
        /// Removing any ports that are allocated to the give HostId
        /// </summary>
        private void CleanOutPortsForHost(HostID hostId)
        {
            lock (this.dynamicPorts)
            {
                var disregisterPorts = from port in this.dynamicPorts.Keys
                                       where port.HostID == hostId
                                       select port;
                // Copied to an array because removing keys while enumerating the dictionary would
                // throw.
                foreach (var disregisterPort in disregisterPorts.ToArray())
                {
                    this.dynamicPorts.Remove(disregisterPort);
                }
            }
        }

        private void HostManager_HostIDDeallocated(object sender, HostIdAllocationEventArgs e)
        {
            this.CleanOutPortsForHost(e.HostId);
        }
    }

    #endregion

    /// <summary>
    /// Defines a unique port on a host that is identified with a certain protocol, for example 
    /// Router.2 => Horus.SerialA
    /// </summary>
    [DataContract]
    public struct Terminal : IEquatable<Terminal>, IComparable<Terminal>, INetDecoratable
    {
        /// <summary>
        /// The host id of the terminal
        /// </summary>
        private HostID hostId;

        /// <summary>
        /// The port of the terminal
        /// </summary>
        private short port;

        /// <summary>
        /// Initializes a new instance of the <see cref="Terminal"/> struct.
        /// </summary>
        /// <param name="hostId">The ID of the <see cref="Host"/> on which this terminal is to be allocated. </param>
        /// <param name="port">
        /// Identifies this terminal within its <see cref="Host"/>. Valid values are between <code>Short.Min</code>
        /// and <code>Short.Max</code>.
        /// </param>
        public Terminal(HostID hostId, short port)
            : this()
        {
            this.hostId = hostId;
            this.port = port;
        }

        /// <summary>
        /// Gets the ID of the <see cref="Host"/> on which this <see cref="Terminal"/> is to be allocated.
        /// </summary>
        [DataMember]
        public HostID HostID
        {
            get
            {
                return this.hostId;
            }
            private set
            {
                this.hostId = value;
            }
        }

        /// <summary>
        /// Gets the identifier of this <see cref="Terminal"/> within its <see cref="Host"/>.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        [DataMember]
        public short Port
        {
            get
            {
                return this.port;
            }
            private set
            {
                this.port = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String">String</see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String">String</see> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example: host id H and port 3 give "[H][3]".
            return new StringBuilder("[").Append(this.HostID).Append("][").Append(this.Port).Append("]").ToString();
        }

        /// <summary>
        /// Returns a <see cref="System.String">String</see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String">String</see> that represents this instance.
        /// </returns>
        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return string.Format(
                 "{0}[{1}]",
                 NetManager.Instance.Domains.Lookup(new Address(this.HostID)),
                 this.Port);
        }

        /// <inheritdoc />
        public int CompareTo(Terminal other)
        {
            // Orders by HostID, then Port; returns only -1, 0 or 1.
            int ndx = this.HostID.CompareTo(other.HostID);
            if (ndx > 0)
            {
                return 1;
            }
            if (ndx == 0)
            {
                int pndx = this.Port.CompareTo(other.Port);
                if (pndx > 0)
                {
                    return 1;
                }

                if (pndx == 0)
                {
                    return 0;
                }
            }

            return -1;
        }

        /// <overloads>
        /// Checks for equality among <see cref="Terminal"/> objects.
        /// </overloads>
        /// <summary>
        /// Determines if two <see cref="Terminal"/> objects have the same <see cref = "HostID" /> and Port.
        /// </summary>
        /// <param name="left">
        /// The first <see cref="Terminal"/> to compare.
        /// </param>
        /// <param name="right">
        /// The second <see cref="Terminal"/> to compare.
        /// </param>
        /// <returns>
        /// true if the objects have the same <see cref = "HostID" /> and Port, otherwise, 
        /// false.
        /// </returns>
        public static bool operator ==(Terminal left, Terminal right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Determines if two <see cref="Terminal"/> objects do not have the same <see cref = "HostID" /> and Port number.
        /// </summary>
        /// <param name="left">
        /// The first <see cref="Terminal"/> to compare
        /// </param>
        /// <param name="right">
        /// The second <see cref="Terminal"/> to compare.
        /// </param>
        /// <returns>
        /// true if the two objects do not have the same <see cref = "HostID" /> and Port number, otherwise, 
        /// false.
        /// </returns>
        public static bool operator !=(Terminal left, Terminal right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public bool Equals(Terminal other)
        {
            return this.Port == other.Port && this.HostID == other.HostID;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Any non-null object that is not a Terminal throws InvalidCastException instead of
            // returning false.
            return this.Equals((Terminal)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Multiplying by 397 before XOR keeps host and port from cancelling when they hash
            // alike.
            return (this.HostID.GetHashCode() * 397) ^ this.Port.GetHashCode();
        }
    }
}
