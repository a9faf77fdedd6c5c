/*
 * Enumerates every loop-free route between two hosts, each as an array of connections ordered from
 * the start host to the end host. At each host a depth-first search combines the net table's
 * existing outgoing connections with possible connections from the host's dynamic ports to
 * compatible ports on other hosts, both limited to the active signal types. A shared list holds
 * the hosts on the current route; the search adds a host on entry and removes it on exit, so no
 * host appears twice in a route. Routes are produced lazily as AllPaths is enumerated.
 */
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
    internal sealed class ConnectionPathFinder : DisposableObject
    {
        private NetTable _netTable;
        private DynamicPortsRegistry _dynamicPortsRegistry;
        private readonly HostID _beginHost;
        private readonly HostID _endHost;
        private readonly Signals _activeSignalTypes;
        private readonly List<HostID> _hostsOnPath = new List<HostID>();

        public ConnectionPathFinder(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID start, HostID end, Signals signalTypes)
        {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            PriroraAssert.Assert(start != end, "beginHost is the same as the endHost");

            _netTable = netTable;
            _dynamicPortsRegistry = dynamicPortsRegistry;
            _beginHost = start;
            _endHost = end;
            _activeSignalTypes = signalTypes;
        }

        /// <summary>
        /// Caps the number of connections in a route. A direct connection to the end host is still
        /// returned when MaxHops is 0, its default value.
        /// </summary>
        public ushort MaxHops { get; set; }

        public IEnumerable<ConnectionID[]> AllPaths => GetAllPaths(_beginHost, new Stack<ConnectionID>());

        private IEnumerable<ConnectionID[]> GetAllPaths(HostID current, Stack<ConnectionID> stack)
        {
            _hostsOnPath.Add(current);
            try
            {
            IEnumerable<ConnectionID>[] enumerables = new IEnumerable<ConnectionID>[2];
            enumerables[0] = GetOutputConnectionsFor(current);
            enumerables[1] = GetInputConnectionsFor(current);
            foreach (ConnectionID connectionId in Enumerables.Flatten<ConnectionID>(enumerables))
            {
                stack.Push(connectionId);
                HostID nextHost = connectionId.To.HostID;
                if (nextHost == _endHost)
                {
                    // Stack enumerates from the most recently pushed item, so reversing it gives
                    // start-to-end order. ToArray takes a copy, so later pushes and pops do not
                    // change a route already yielded.
                    yield return stack.Reverse().ToArray();
                }
                else if (stack.Count < MaxHops)
                {
                    // The search goes deeper only while fewer than MaxHops connections are
                    // stacked. With MaxHops 3, a route can reach the end host on its third
                    // connection, but no fourth is tried.
                    foreach (ConnectionID[] path in GetAllPaths(nextHost, stack))
                    {
                        yield return path;
                    }
                }
                stack.Pop();
            }
            }
            finally
            {
            // The finally block also runs when a caller stops enumerating early and the iterator
            // is disposed, so the shared host list is left clean for the next enumeration.
            _hostsOnPath.Remove(current);
            }
        }

        /// <summary>
        /// Proposes a connection from each dynamic port of the host to every compatible port on a
        /// host not already on the route, marked with SignalFlows.Tx.
        /// </summary>
        private IEnumerable<ConnectionID> GetInputConnectionsFor(HostID hostId)
        {
            return _dynamicPortsRegistry.GetDynamicPorts(hostId, _activeSignalTypes)
                .SelectMany(terminal => _dynamicPortsRegistry.GetAllCompatiblePorts(terminal)
                    .Where(port => port.HostID != hostId)
                    .Where(port => !_hostsOnPath.Contains(port.HostID))
                    .Select(port => new ConnectionID(terminal, port, SignalFlows.Tx)));
        }

        /// <summary>
        /// Follows only connections that leave this host, carry the active signal types and have
        /// the default RedundancyRank, and skips any whose target host is already on the route.
        /// </summary>
        private IEnumerable<ConnectionID> GetOutputConnectionsFor(HostID hostId)
        {
            return _netTable.Connections
                .Where(connection => connection.FromTerminal.HostID == hostId
                    && !_hostsOnPath.Contains(connection.ToTerminal.HostID)
                    && connection.CarriesSignalTypes(_activeSignalTypes)
                    && connection.Redundancy.Equals(default(RedundancyRank)))
                .Select(connection => connection.NetID);
        }

        protected override void Dispose(bool disposing)
        {
            try {
                if (disposing) {
                    // Clears the references to the net table and registry; base.Dispose runs in
                    // the finally block even if this part throws.
                    _dynamicPortsRegistry = null;
                    _netTable = null;
                }
            } finally {
                base.Dispose(disposing);
            }
        }
    }
}
