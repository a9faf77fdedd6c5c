/*
 * Enumerates every loop-free route from one host to another as arrays of connections, searching
 * depth-first over two sources of links: static connections in the net table and dynamic port
 * pairings from the registry. Reading ListXmlFileAndReplaceDomain starts a lazy search; each step
 * pushes a connection onto a shared route stack and marks the current host in visitedHosts, so
 * neighbour lookups skip hosts already on the path. MaxHops should be set before enumerating,
 * since it limits how deep the recursion goes. Dispose drops the references to the table and the
 * registry.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ConditionListDirectoryManager : DisposableObject
    {
        private NetTable netTable;
        private DynamicPortsRegistry dynamicPortsRegistry;
        private readonly HostID beginHost;
        private readonly HostID endHost;
        private readonly Signals signals;
        /// <summary>
        /// Limits route length in connections. The search only goes deeper while the route holds
        /// fewer than MaxHops connections. For example, with 2 it finds routes of one or two
        /// connections. With the default of 0, or with 1, it finds only direct connections to
        /// endHost.
        /// </summary>
        private ushort maxHops;
        /// <summary>
        /// Holds the hosts on the current path, begin host included. Both connection sources read
        /// it to keep routes free of loops.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();

        public ConditionListDirectoryManager(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry,
                                             HostID beginHost, HostID endHost, Signals signals)
        {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");
            this.netTable = netTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.beginHost = beginHost;
            this.endHost = endHost;
            this.signals = signals;
        }

        public ushort MaxHops
        {
            get { return maxHops; }
            set { maxHops = value; }
        }

        public IEnumerable<ConnectionID[]> ListXmlFileAndReplaceDomain
        {
            // Each read builds a new lazy sequence with an empty route stack. No search work runs
            // until the caller enumerates it.
            get { return FindRoutes(beginHost, new Stack<ConnectionID>()); }
        }

        private IEnumerable<ConnectionID[]> FindRoutes(HostID host, Stack<ConnectionID> route)
        {
            // Added before the neighbours are fetched, so that links back to this host are
            // filtered out; it is removed when the search leaves this host.
            visitedHosts.Add(host);
            try
            {
            // Static links are tried before dynamic ones, so routes whose first hop is static come
            // out first.
            foreach (ConnectionID connection in Enumerables.Flatten(new[] { GetStaticConnections(host),
                                                                           GetDynamicConnections(host) }))
            {
                route.Push(connection);
                HostID nextHost = connection.To.HostID;
                if (nextHost == endHost)
                {
                    // A stack enumerates from the newest item down, so reversing gives the route
                    // in order from beginHost to endHost. ToArray copies it, because the stack
                    // keeps changing as the search continues.
                    yield return route.Reverse().ToArray();
                }
                else if (route.Count < MaxHops)
                {
                    foreach (ConnectionID[] found in FindRoutes(nextHost, route))
                    {
                        yield return found;
                    }
                }
                // Taking this connection back off the stack lets the next sibling connection start
                // from the same route prefix.
                route.Pop();
            }
            }
            finally
            {
                visitedHosts.Remove(host);
            }
        }

        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            // Each dynamic port on the host that carries the signals is paired with every
            // compatible port on another, unvisited host. Each pair becomes a transmit-direction
            // connection.
            return dynamicPortsRegistry.GetDynamicPorts(host, signals)
                .SelectMany(port => dynamicPortsRegistry.GetAllCompatiblePorts(port)
                    .Where(x => x.HostID != host)
                    .Where(x => !visitedHosts.Contains(x.HostID))
                    .Select(x => new ConnectionID(port, x, SignalFlows.Tx)));
        }

        private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            // Only main-redundancy connections that start at this host, lead to an unvisited host
            // and carry the requested signals count as static hops.
            return netTable.Connections
                .Where(x => x.FromTerminal.HostID == host &&
                            !visitedHosts.Contains(x.ToTerminal.HostID) &&
                            x.CarriesSignalTypes(signals) &&
                            x.Redundancy.Equals(RedundancyRank.Main))
                .Select(x => x.NetID);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Clearing the references while managed disposal is allowed means the manager
                    // no longer holds the table or the registry. The base dispose runs even if
                    // this step throws.
                    dynamicPortsRegistry = null;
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
