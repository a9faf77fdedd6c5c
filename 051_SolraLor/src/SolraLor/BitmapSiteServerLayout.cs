/*
 * Lists every route from a source host to a destination host as arrays of connection IDs. It walks
 * depth first over static net-table connections and over pairings of dynamic ports. FindRoutes
 * pushes each candidate onto one shared stack and yields a copy when the destination is reached;
 * otherwise it recurses from the reached host, then pops. The visited-host list holds the current
 * path, so no route passes a host twice. MaxHops caps the depth, and results are produced lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;

namespace SolraLor
{
    sealed class BitmapSiteServerLayout : Utils.StubInfoServerLayout
    {
        NetTable netTable;
        DynamicPortsRegistry dynamicPorts;
        /// <summary>
        /// Hosts on the path being explored; FindRoutes adds its host on entry and removes it on
        /// exit.
        /// </summary>
        readonly List<HostID> visitedHosts = new List<HostID>();
        readonly HostID source;
        readonly HostID destination;
        readonly Signals signals;
        /// <summary>
        /// Defaults to zero, and then only single-connection routes are found.
        /// </summary>
        ushort maxHops;

        public BitmapSiteServerLayout(NetTable netTable, DynamicPortsRegistry dynamicPorts, HostID source, HostID destination, Signals signals)
        {
            this.netTable = netTable;
            this.dynamicPorts = dynamicPorts;
            this.source = source;
            this.destination = destination;
            this.signals = signals;
        }

        public ushort MaxHops
        {
            get
            {
                return this.maxHops;
            }
            set
            {
                this.maxHops = value;
            }
        }

        public IEnumerable<ConnectionID[]> FreeServer
        {
            get
            {
                return this.FindRoutes(
                    this.source,
                    new Stack<ConnectionID>());
            }
        }

        IEnumerable<ConnectionID[]> FindRoutes(HostID host, Stack<ConnectionID> route)
        {
            this.visitedHosts.Add(host);
            try
            {

            // The candidate sequences are lazy, so each visited check runs as its candidate is
            // pulled and sees the path after any deeper call has unmarked its host.
            foreach (var i in Utils.DeploymentTableServerLayout.EnablePane(new[] { this.GetStaticConnections(host), this.GetDynamicConnections(host) }))
            {
                route.Push(i);

                var currentHost = i.To.HostID;
                if (currentHost == this.destination)
                {
                    // A stack enumerates newest first, so reversing gives source-to-destination
                    // order; the array is a snapshot of a stack that keeps changing.
                    var reverseStack = route.Reverse();
                    var resultArray = reverseStack.ToArray();
                    yield return resultArray;
                }
                else
                {
                    // With MaxHops 2, recursion happens only after the first hop, so a route holds
                    // at most two connections.
                    if (route.Count < this.MaxHops)
                        foreach (var j in this.FindRoutes(currentHost, route))
                            yield return j;
                }

                route.Pop();
            }

            }
            finally
            {
            // The host is unmarked on the way back, so other branches may pass through it. This
            // also runs if the caller stops enumerating early and disposes the enumerator.
            this.visitedHosts.Remove(host);
            }
        }

        IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            return this.dynamicPorts.GetDynamicPorts(host, this.signals).SelectMany(port => this.GetCompatibleConnections(host, port));
        }

        /// <summary>
        /// Pairs the host's port with each compatible port on another host that is off the current
        /// path, as a transmit-direction connection.
        /// </summary>
        IEnumerable<ConnectionID> GetCompatibleConnections(HostID host, Terminal fromPort)
        {
            return this.dynamicPorts
                       .GetAllCompatiblePorts(fromPort)
                       .Where(port => port.HostID != host)
                       .Where(port => !this.visitedHosts.Contains(port.HostID))
                       .Select(port => new ConnectionID(fromPort, port, SignalFlows.Tx));
        }

        IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            var outputs = this.netTable.PublishOptions.Where(conn => conn.FromTerminal.HostID == host);
            return outputs.Where(this.LeadsToUnvisitedHost()).Select(ToNetID());
        }

        /// <summary>
        /// A static connection qualifies only if its far host is off the path, it carries the
        /// requested signals and it is Nonredundant.
        /// </summary>
        Func<Connection, bool> LeadsToUnvisitedHost()
        {
            return each =>
                   !this.visitedHosts.Contains(each.ToTerminal.HostID) &&
                   each.CarriesSignalTypes(this.signals) &&
                   each.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.Nonredundant);
        }

        /// <summary>
        /// When disposing, drops the net table and dynamic port references; the base call is in
        /// finally so it still runs if that throws.
        /// </summary>
        protected override void ConnectProject(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.dynamicPorts = null;
                    this.netTable = null;
                }
            }
            finally
            {
                base.ConnectProject(disposing);
            }
        }

        static Func<Connection, ConnectionID> ToNetID()
        {
            return conn => conn.NetID;
        }
    }
}
