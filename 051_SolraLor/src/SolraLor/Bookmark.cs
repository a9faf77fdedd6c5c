/*
 * Enumerates every loop-free route of connections from one host to another, depth first, for one
 * set of signals and up to a hop limit. Each step expands the current host through static
 * connections from the net table and through dynamic ports paired with compatible ports on other
 * hosts. A single stack holds the route being built, and an instance-wide visited list blocks
 * cycles. Routes are produced lazily, so all of this work happens only while the caller iterates.
 */
namespace SolraLor
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.NetworkTypes;

    using PRIRORA.UtilsLib;

    #endregion Using Directives

    internal sealed class Bookmark : DisposableObject
    {
        #region Constructors and Destructors

        public Bookmark(
            NetTable netTable, 
            DynamicPortsRegistry dynamicPortsRegistry, 
            HostID beginHost, 
            HostID endHost, 
            Signals signals)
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

        #endregion

        #region Public Properties

        /// <summary>
        /// Limits route length; path.Count already includes the edge just pushed, so with MaxHops 3
        /// a route can reach 3 edges, while the default 0 or a value of 1 allows only direct
        /// connections.
        /// </summary>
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

        public IEnumerable<ConnectionID[]> FindDirectory
        {
            get
            {
                // Each enumeration gets a fresh stack, but visitedHosts belongs to the instance,
                // so enumerations interleaved on one object share it.
                return this.FindPaths(this.beginHost, new Stack<ConnectionID>());
            }
        }

        #endregion

        #region Methods

        private IEnumerable<ConnectionID[]> FindPaths(HostID host, Stack<ConnectionID> path)
        {
            // Marking the host before expanding it makes both connection queries skip it, so no
            // route passes through a host twice.
            this.visitedHosts.Add(host);
            try
            {
            // Static connections are tried before dynamic ones, and both are lazy, so the visited
            // filter is checked as each candidate is reached.
            foreach (ConnectionID connection in Enumerables.Flatten(new[] { this.GetStaticConnections(host), this.GetDynamicConnections(host) }))
            {
                path.Push(connection);
                if (connection.To.HostID == this.endHost)
                {
                    // A stack enumerates newest first, so Reverse puts the route in begin-to-end
                    // order; ToArray copies it, so later pushes and pops leave yielded routes
                    // unchanged.
                    ConnectionID[] foundPath = path.Reverse().ToArray();
                    yield return foundPath;
                }
                else if (path.Count < this.MaxHops)
                {
                    foreach (ConnectionID[] subPath in this.FindPaths(connection.To.HostID, path))
                    {
                        yield return subPath;
                    }
                }

                // Popping after the branch returns restores the stack for the next sibling
                // connection.
                path.Pop();
            }
            }
            finally
            {
            // Runs even when the caller stops iterating early, unmarking the host so other
            // branches may pass through it later.
            this.visitedHosts.Remove(host);
            }
        }

        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            return
                this.dynamicPortsRegistry.GetDynamicPorts(host, this.signals)
                    .SelectMany(
                        port => this.dynamicPortsRegistry.GetAllCompatiblePorts(port)
                                    .Where(terminal => terminal.HostID != host)
                                    .Where(terminal => !this.visitedHosts.Contains(terminal.HostID))
                                    .Select(terminal => new ConnectionID(port, terminal, SignalFlows.Tx)));
        }

        private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            return
                this.netTable.Connections
                    .Where(
                        c => c.FromTerminal.HostID == host
                             && !this.visitedHosts.Contains(c.ToTerminal.HostID)
                             && c.CarriesSignalTypes(this.signals)
                             && c.Redundancy.Equals(default(Redundancy.RedundancyRank)))
                    .Select(h => h.NetID);
        }

        /// <summary>
        /// Drops the shared registry and table references so they are not kept alive, with base
        /// disposal guaranteed by finally.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    this.dynamicPortsRegistry = null;
                    this.netTable = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion

        #region Constants and Fields

        private readonly List<HostID> visitedHosts = new List<HostID>();

        private NetTable netTable;

        private DynamicPortsRegistry dynamicPortsRegistry;

        private readonly HostID beginHost;

        private readonly HostID endHost;

        private readonly Signals signals;

        private ushort maxHops;

        #endregion
    }
}
