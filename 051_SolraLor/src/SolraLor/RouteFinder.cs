/*
 * Enumerates routes of connections from a begin host to an end host by depth-first search. Each
 * step is either a primary static connection from the net table or a link built between compatible
 * dynamic ports. FindRoutes keeps the current path on a stack and the hosts it has passed in
 * visitedHosts, pushing before it descends and popping afterwards. Candidate links whose far host
 * is in visitedHosts are filtered out. Routes is lazy, so nothing is searched until it is
 * enumerated, and MaxHops should be set before that happens. Dispose drops the references to the
 * table and the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.UtilsLib;

// ReSharper disable PossibleMultipleEnumeration

namespace SolraLor
{
    internal sealed class RouteFinder : PRIRORA.UtilsLib.DisposableObject
    {
        #region Private fields

        private readonly HostID beginHost;
        private readonly HostID endHost;
        private readonly PRIRORA.SolraLor.Signals signals;
        /// <summary>
        /// Hosts on the current path, starting with the begin host; one list is shared by every
        /// nested call and every enumeration of Routes.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();
        private PRIRORA.SolraLor.NetTable netTable;
        private PRIRORA.SolraLor.Connections.DynamicPortsRegistry dynamicPortsRegistry;
        /// <summary>
        /// Zero by default, which still allows one-connection routes because the limit is checked
        /// only after the first push.
        /// </summary>
        private ushort maxHops;
        #endregion

        #region Constructors

        public RouteFinder(PRIRORA.SolraLor.NetTable netTable, PRIRORA.SolraLor.Connections.DynamicPortsRegistry dynamicPortsRegistry,
            HostID beginHost, HostID endHost, PRIRORA.SolraLor.Signals signals)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(netTable != null, "netTable is null");
            PRIRORA.UtilsLib.PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            PRIRORA.UtilsLib.PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");

            this.netTable = netTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.beginHost = beginHost;
            this.endHost = endHost;
            this.signals = signals;
        }

        #endregion

        #region Public Properties

        public ushort MaxHops
        {
            get => maxHops;
            set => maxHops = value;
        }

        /// <summary>
        /// Each enumeration starts a fresh stack at beginHost and yields routes one at a time as
        /// they are found.
        /// </summary>
        public IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID[]> Routes =>
            FindRoutes(beginHost, new Stack<PRIRORA.SolraLor.Connections.ConnectionID>());

        #endregion

        #region Private methods

        private IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID[]> FindRoutes(HostID fromHost,
            Stack<PRIRORA.SolraLor.Connections.ConnectionID> route)
        {
            var connectionIds = new[] { FindStaticConnections(fromHost), FindDynamicConnections(fromHost) }.Flatten();

            // Adding fromHost before its candidates are enumerated keeps deeper levels from
            // linking back to it.
            visitedHosts.Add(fromHost);
            foreach (PRIRORA.SolraLor.Connections.ConnectionID connectionId in connectionIds)
            {
                route.Push(connectionId);

                var to = connectionId.To.HostID;
                // Reaching endHost ends this branch: the route is yielded and the search does not
                // continue through endHost.
                if (to == endHost)
                {
                    // The stack enumerates newest first, so reversing gives begin-to-end order.
                    // After pushing c1 (begin to X) and then c2 (X to end), the array is [c1, c2];
                    // ToArray copies it so later pops leave it intact.
                    IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID> reversedStack = route.Reverse();
                    yield return reversedStack.ToArray();
                }
                else if (route.Count < MaxHops)
                {
                    // Recurses only while the path holds fewer than MaxHops connections; with
                    // MaxHops set to 3, a route has at most 3 connections.
                    foreach (var id in FindRoutes(to, route))
                        yield return id;
                }

                // Pop undoes the push so the next candidate starts from the same path.
                route.Pop();
            }
            // Removing fromHost once its candidates are exhausted lets other branches pass through
            // it.
            visitedHosts.Remove(fromHost);
        }

        private IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID> FindDynamicConnections(HostID host)
        {
            // Pairs each port that GetDynamicPorts returns for host and signals with every
            // compatible port on another host that is not on the path.
            return dynamicPortsRegistry.GetDynamicPorts(host, signals).SelectMany(CompatibleConnections);
            IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID> CompatibleConnections(PRIRORA.SolraLor.Connections.Terminal from)
            {
                return dynamicPortsRegistry.GetAllCompatiblePorts(from).Where(IsOnOtherHost).Where(IsNotVisited).Select(ToConnection);
                // Tx makes From the local port and To the compatible one, so To.HostID becomes the
                // next hop.
                PRIRORA.SolraLor.Connections.ConnectionID ToConnection(PRIRORA.SolraLor.Connections.Terminal to) => new PRIRORA.SolraLor.Connections.ConnectionID(from, to, PRIRORA.SolraLor.SignalFlows.Tx);
            }
            bool IsOnOtherHost(PRIRORA.SolraLor.Connections.Terminal terminal) => terminal.HostID != host;
            bool IsNotVisited(PRIRORA.SolraLor.Connections.Terminal terminal) => !visitedHosts.Contains(terminal.HostID);
        }

        private IEnumerable<PRIRORA.SolraLor.Connections.ConnectionID> FindStaticConnections(HostID host)
        {
            return netTable.Connections.Where(IsUsable).Select(ToConnectionID);
            // A static connection is usable when it leaves host, leads to an unvisited host,
            // carries the requested signals and has primary redundancy.
            bool IsUsable(PRIRORA.SolraLor.Connections.Connection connection) =>
                    (connection.FromTerminal.HostID == host) &&
                    !visitedHosts.Contains(connection.ToTerminal.HostID) &&
                    connection.CarriesSignalTypes(signals) &&
                    connection.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.Primary);
            // The connection's stored NetID is used as is, so its SignalFlows decides which
            // terminal's host becomes the next hop.
            PRIRORA.SolraLor.Connections.ConnectionID ToConnectionID(PRIRORA.SolraLor.Connections.Connection connection) => connection.NetID;
        }

        #endregion

        #region IDisposable
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the managed path drops the references; base disposal runs in finally even
                // if this block throws.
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
        #endregion
    }
}
