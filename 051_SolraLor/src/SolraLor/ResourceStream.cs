/*
 * Enumerates routes, as arrays of connection IDs, from a source host to a destination host. Each
 * route uses main static table connections and dynamic port pairings that carry the requested
 * signals. A depth-first search shares one route stack and one visited-host list across recursive
 * lazy iterators, so routes are produced only as the caller enumerates. MaxHops should be set
 * before enumerating. At its default of zero, only direct one-connection routes can be found.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ResourceStream : DisposableObject
    {
        private NetTable netTable;

        private DynamicPortsRegistry dynamicPorts;

        private readonly List<HostID> visitedHosts = new List<HostID>();

        private readonly HostID sourceHost;

        private readonly HostID destinationHost;

        private readonly Signals signals;

        private ushort maxHops;

        public ResourceStream(NetTable netTable, DynamicPortsRegistry dynamicPorts, HostID sourceHost, HostID destinationHost, Signals signals)
        {
            this.netTable = netTable;
            this.dynamicPorts = dynamicPorts;
            this.sourceHost = sourceHost;
            this.destinationHost = destinationHost;
            this.signals = signals;
        }

        public ushort MaxHops
        {
            get
            {
                return maxHops;
            }
            set
            {
                maxHops = value;
            }
        }

        /// <summary>
        /// Each enumeration starts a new search from the source host with an empty stack.
        /// </summary>
        public IEnumerable<ConnectionID[]> ConnectBuilder => FindRoutes(sourceHost, new Stack<ConnectionID>());

        private IEnumerable<ConnectionID[]> FindRoutes(HostID host, Stack<ConnectionID> route)
        {
            // Marking the host before gathering candidates keeps both candidate queries from
            // leading back to any host already on the current path.
            visitedHosts.Add(host);
            try
            {
            foreach (ConnectionID current in Enumerables.Flatten(new[] { GetStaticConnections(host), GetDynamicConnections(host) }))
            {
                route.Push(current);
                HostID nextHost = current.To.HostID;
                if (nextHost == destinationHost)
                {
                    // A stack enumerates newest first, so Reverse restores source-to-destination
                    // order: pushes c1 then c2 yield [c1, c2].
                    IEnumerable<ConnectionID> enumerable = route.Reverse();
                    yield return enumerable.ToArray();
                }
                else if (route.Count < MaxHops)
                {
                    // Recursion happens only while the path holds fewer connections than MaxHops.
                    // For example, with MaxHops 3 a route has at most 3 connections.
                    foreach (ConnectionID[] instance in FindRoutes(nextHost, route))
                    {
                        yield return instance;
                    }
                }
                // Popping after the recursive loop returns the stack to this host's depth, so the
                // next candidate reuses it.
                route.Pop();
            }
            }
            finally
            {
                // This also runs when the caller stops enumerating early, so an abandoned search
                // does not leave hosts marked as visited.
                visitedHosts.Remove(host);
            }
        }

        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            // Each dynamic port on this host that supports the signals is paired with every
            // compatible port on another, unvisited host, as a Tx connection from this port to
            // that one.
            return dynamicPorts.GetDynamicPorts(host, signals).SelectMany(port => dynamicPorts.GetAllCompatiblePorts(port)
                .Where(other => other.HostID != host)
                .Where(other => !visitedHosts.Contains(other.HostID))
                .Select(other => new ConnectionID(port, other, SignalFlows.Tx)));
        }

        private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            // Backup connections are excluded, so routes only ever follow main static links
            // leaving this host.
            return netTable.Connections
                .Where(connection => connection.FromTerminal.HostID == host
                    && !visitedHosts.Contains(connection.ToTerminal.HostID)
                    && connection.CarriesSignalTypes(signals)
                    && connection.Redundancy.Equals(RedundancyRank.Main))
                .Select(connection => connection.NetID);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The references are dropped only on explicit disposal; this method does not
                    // dispose the registry or the table.
                    dynamicPorts = null;
                    netTable = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
