using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Finds the routes of connections that lead from a source host to a target host.
    /// </summary>
    internal sealed class RouteFinder : DisposableObject
    {
        private NetTable _netTable;

        private DynamicPortsRegistry _dynamicPorts;

        private readonly HostID _sourceHostID;

        private readonly HostID _targetHostID;

        private readonly Signals _signals;

        private readonly List<HostID> _visitedHosts = new List<HostID>();

        public RouteFinder(NetTable netTable,
                           DynamicPortsRegistry dynamicPorts,
                           HostID sourceHostID,
                           HostID targetHostID,
                           Signals signals)
        {
            this._netTable = netTable;

            this._dynamicPorts = dynamicPorts;

            this._sourceHostID = sourceHostID;

            this._targetHostID = targetHostID;

            this._signals = signals;
        }

        public ushort MaxHops { get; set; }

        /// <summary>
        /// Each enumeration starts a fresh lazy search; the visited list is shared, so two
        /// enumerations must not run at once.
        /// </summary>
        public IEnumerable<ConnectionID[]> Routes { get { return FindRoutes(this._sourceHostID, new Stack<ConnectionID>()); } }

        private IEnumerable<ConnectionID[]> FindRoutes(HostID hostID, Stack<ConnectionID> path)
        {
            // Marking the host before its connections are enumerated keeps both connection queries
            // from leading back into the current path, so no route visits a host twice.
            _visitedHosts.Add(hostID);

            try
            {
                // Fixed cable connections are tried before dynamic port connections, so fixed routes
                // are yielded first for each host.
                foreach (ConnectionID connectionID in Enumerables.Flatten(new[] { GetStaticConnections(hostID), GetDynamicConnections(hostID) }))
                {
                    path.Push(connectionID);

                    HostID toHostID = connectionID.To.HostID;

                    //  reached the target, no need to go any further
                    if (toHostID == _targetHostID)
                    {
                        // The stack holds the newest hop on top; reversing gives the route in
                        // source-to-target order.
                        yield return path.Reverse().ToArray();
                    }
                    //  go on only while we're allowed to
                    else if (path.Count < MaxHops)
                    {
                        // The same stack is shared through the recursion, so every push must be
                        // matched by the pop below.
                        foreach (ConnectionID[] route in FindRoutes(toHostID, path))
                            yield return route;
                    }

                    path.Pop();
                }
            }
            finally
            {
                // Unmarking on the way back lets other branches pass through this host, so distinct
                // routes may share hosts.
                _visitedHosts.Remove(hostID);
            }
        }

        /// <summary>
        /// Connections that can be made from the dynamic ports of a host to compatible ports of unvisited hosts.
        /// </summary>
        /// <param name="hostID">the Host at the "from" side of the Connection</param>
        private IEnumerable<ConnectionID> GetDynamicConnections(HostID hostID)
        {
            IEnumerable<Terminal> ports = _dynamicPorts.GetDynamicPorts(hostID, _signals);

            return ports.SelectMany(port =>
            {
                IEnumerable<Terminal> compatiblePorts = _dynamicPorts.GetAllCompatiblePorts(port);

                // The visited check runs lazily, at the moment the recursion pulls each candidate.
                return compatiblePorts.Where(terminal => terminal.HostID != hostID)
                                      .Where(terminal => !_visitedHosts.Contains(terminal.HostID))
                                      .Select(terminal => new ConnectionID(port, terminal, SignalFlows.Tx));
            });
        }

        /// <summary>
        /// Existing connections from a host to unvisited hosts that carry the signals.
        /// </summary>
        /// <param name="hostID">the Host at the "from" side of the Connection</param>
        private IEnumerable<ConnectionID> GetStaticConnections(HostID hostID)
        {
            return _netTable.Connections.Where(connection => connection.FromTerminal.HostID == hostID &&
                                                             !_visitedHosts.Contains(connection.ToTerminal.HostID) &&
                                                             connection.CarriesSignalTypes(_signals) &&
                                                             connection.Redundancy.Equals(RedundancyRank.Zero))
                                        .Select(connection => connection.NetID);
        }

        protected override void Dispose(bool isDisposing)
        {
            try
            {
                if (isDisposing)
                {
                    _dynamicPorts = null;
                    _netTable = null;
                }
            }
            finally
            {
                base.Dispose(isDisposing);
            }
        }
    }
}
