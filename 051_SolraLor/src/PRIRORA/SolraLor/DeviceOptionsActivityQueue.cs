namespace PRIRORA.SolraLor
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.SolraLor.Connections;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Allows to find routes between two hosts, either through direct
    /// connections or through common dynamic routers.
    /// </summary>
    internal sealed class DeviceOptionsActivityQueue : DisposableObject
    {
        #region Fields

        /// <summary>
        /// The network's IO table
        /// </summary>
        private NetTable netTable;

        /// <summary>
        /// The dynamic ports registry containing all traversal algorithms
        /// </summary>
        private DynamicPortsRegistry dynamicPortsRegistry;

        /// <summary>
        /// The initial host of the found routes
        /// </summary>
        private readonly HostID beginHost;

        /// <summary>
        /// The destination host of the found routes
        /// </summary>
        private readonly HostID endHost;

        /// <summary>
        /// Signal types must be carried by returned routes
        /// </summary>
        private readonly Signals signalTypes;

        /// <summary>
        /// Upper bound on the number of connections in a returned route; FindRoutes recurses only
        /// while the current path is shorter than this. It starts at 0, which admits only
        /// single-connection routes.
        /// </summary>
        private ushort maxHops;

        /// <summary>
        /// The hosts which cannot be used to find a route because
        /// they are already part of the route being searched.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceOptionsActivityQueue"/> class.
        /// </summary>
        /// <param name="netTable">The network's IO table</param>
        /// <param name="dynamicPortsRegistry">The dynamic ports registry containing all routers algorithms</param>
        /// <param name="beginHost">The initial host of the found routes</param>
        /// <param name="endHost">The final host allowed of the found routes</param>
        /// <param name="signalTypes">Signal types must be carried by returned routes</param>
        public DeviceOptionsActivityQueue(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry,
            HostID beginHost, HostID endHost, Signals signalTypes)
        {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");

            this.netTable = netTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.beginHost = beginHost;
            this.endHost = endHost;
            this.signalTypes = signalTypes;
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets or sets the maximum number of hops of a route.
        /// </summary>
        public ushort MaxHops
        {
            get { return this.maxHops; }
            set { this.maxHops = value; }
        }

        /// <summary>
        /// Gets all the routes in a result-on-demand fashion.
        /// </summary>
        public IEnumerable<ConnectionID[]> SaveMemoryAndFindStore
        {
            // Each enumeration starts a fresh path stack, but visitedHosts is shared, so two
            // enumerations must not be interleaved.
            get { return this.FindRoutes(this.beginHost, new Stack<ConnectionID>()); }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Allows to search for all the paths between two hosts.
        /// </summary>
        private IEnumerable<ConnectionID[]> FindRoutes(HostID host, Stack<ConnectionID> path)
        {
            // The current host is marked visited so no route passes through it twice; it is
            // unmarked on exit so sibling branches may use it.
            this.visitedHosts.Add(host);
            try
            {

            // Direct connections are tried before routed ones, so routes starting with a direct
            // connection are yielded first.
            IEnumerable<ConnectionID>[] recursiveness =
            {
                this.GetDirectConnections(host),
                this.GetRoutedConnections(host),
            };

            foreach (ConnectionID connection in recursiveness.Flatten()) {
                // The path is a stack pushed and popped around each recursion, so one instance is
                // shared by the whole search.
                path.Push(connection);

                HostID nextID = connection.To.HostID;
                if (nextID == this.endHost) {
                    // Stack enumeration runs from the top, so reversing gives the connections in
                    // order from beginHost to endHost.
                    IEnumerable<ConnectionID> reversedConnectionsPath = path.Reverse();
                    yield return reversedConnectionsPath.ToArray();
                }
                else if (path.Count < this.MaxHops) {
                    foreach (ConnectionID[] subPath in this.FindRoutes(nextID, path)) {
                        yield return subPath;
                    }
                }

                // Undoes the push so the next candidate connection starts from the same prefix.
                path.Pop();
            }
            }
            finally
            {
            // Runs when enumeration finishes or is stopped early, so no host stays marked
            // visited.
            this.visitedHosts.Remove(host);
            }
        }

        /// <summary>
        /// Allows to search for all the paths between two hosts through a common router.
        /// </summary>
        private IEnumerable<ConnectionID> GetRoutedConnections(HostID host)
        {
            // For each dynamic port of this host carrying the signals, every compatible port on
            // another, unvisited host becomes a transmit connection through that common router.
            return this.dynamicPortsRegistry
                .GetDynamicPorts(host, this.signalTypes)
                .SelectMany(commonRouter =>
                    this.dynamicPortsRegistry.GetAllCompatiblePorts(commonRouter)
                        .Where(targetConnection => targetConnection.HostID != host)
                        .Where(
                            targetConnection =>
                                !this.visitedHosts.Contains(targetConnection.HostID))
                        .Select(targetConnection => new ConnectionID(commonRouter, targetConnection, SignalFlows.Tx)));
        }

        /// <summary>
        /// Allows to search for all the paths between two hosts with a direct connection.
        /// </summary>
        private IEnumerable<ConnectionID> GetDirectConnections(HostID host)
        {
            // Only primary-redundancy connections count, so secondary links never produce
            // duplicate routes.
            return
                this.netTable.Connections.Where(
                    connection =>
                        connection.FromTerminal.HostID == host
                        && !this.visitedHosts.Contains(connection.ToTerminal.HostID)
                        && connection.CarriesSignalTypes(this.signalTypes)
                        && connection.Redundancy.Equals(Redundancy.RedundancyRank.Primary))
                    .Select(connection => connection.NetID);
        }

        #endregion

        #region Methods Overridden from DisposableObject

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try {
                // Only references are dropped; the table and registry are not owned and are not
                // disposed here.
                if (canDisposeManagedResources) {
                    // release managed resources
                    this.dynamicPortsRegistry = null;
                    this.netTable = null;
                }
            }
            finally {
                // In the finally block so the base disposal still runs if releasing fields throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}
