/*
 * Lazily lists, depth first, every loop-free chain of connections from one host to another. Each
 * hop comes either from an existing Main-redundancy connection in the net table that carries the
 * requested signals, or from a dynamic port paired with a compatible port on another host. One
 * Stack holds the route being built, and visitedHosts holds the hosts on the current path. Both
 * grow on the way into a hop and shrink on the way back, so hosts already on the path are filtered
 * out as candidates and cycles cannot form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    internal sealed class RouteFinder : DisposableObject
    {
        private NetTable netTable;
        private DynamicPortsRegistry dynamicPortsRegistry;
        private readonly HostID beginHost;
        private readonly HostID endHost;
        private readonly Signals signals;
        /// <summary>
        /// Stays 0 unless set; routes of one connection are yielded whatever its value, and a route
        /// goes past one hop only while its length is below MaxHops.
        /// </summary>
        private ushort maxHops;
        private readonly List<HostID> visitedHosts = new List<HostID>();
        public RouteFinder(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID beginHost, HostID endHost, Signals signals)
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
            get => maxHops;
            set => maxHops = value;
        }

        public IEnumerable<ConnectionID[]> Routes => FindRoutes(beginHost, new Stack<ConnectionID>());

        private IEnumerable<ConnectionID[]> FindRoutes(HostID host, Stack<ConnectionID> route)
        {
            visitedHosts.Add(host);
            try
            {
            foreach (ConnectionID connectionId in Enumerables.Flatten(new[] { GetExistingConnections(host), GetDynamicConnections(host) }))
            {
                route.Push(connectionId);
                if (connectionId.To.HostID == endHost)
                {
                    // Stack enumerates newest first, so reversing puts the route in begin-to-end
                    // order, and ToArray gives each yielded route its own copy while the stack
                    // keeps changing.
                    var array = route.Reverse().ToArray();
                    yield return array;
                }
                else
                {
                    // With MaxHops 2, a first hop that misses endHost gives a count of 1 < 2 and
                    // recurses, but a second hop gives 2 and stops, so routes hold at most 2
                    // connections.
                    if (route.Count < MaxHops)
                    {
                        foreach (ConnectionID[] subRoute in FindRoutes(connectionId.To.HostID, route))
                        {
                            yield return subRoute;
                        }
                    }
                }
                route.Pop();
            }
            }
            finally
            {
            // The finally block also runs when a caller stops early and the enumerator is
            // disposed, so the host leaves visitedHosts in that case too.
            visitedHosts.Remove(host);
            }
            yield break;
        }

        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            return from terminal in dynamicPortsRegistry.GetDynamicPorts(host, signals)
                   from connectionId in GetCompatibleConnections(terminal, host)
                   select connectionId;
        }

        private IEnumerable<ConnectionID> GetCompatibleConnections(Terminal terminal, HostID host)
        {
            // The filters run as items are enumerated, so visitedHosts is read at that moment and
            // reflects the current path.
            return from compatible in dynamicPortsRegistry.GetAllCompatiblePorts(terminal).Where((Terminal x) => x.HostID != host).Where((Terminal x) => !visitedHosts.Contains(x.HostID))
                   select new ConnectionID(terminal, compatible, SignalFlows.Tx);
        }

        private IEnumerable<ConnectionID> GetExistingConnections(HostID host)
        {
            return from connection in netTable.Connections.Where((Connection x) => x.FromTerminal.HostID == host && !visitedHosts.Contains(x.ToTerminal.HostID) && x.CarriesSignalTypes(signals) && x.Redundancy.Equals(NetworkTypes.IODevice.RedundancyRank.Main))
                   select connection.NetID;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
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
