/*
 * Enumerates the routes from a source host to a destination host as arrays of connection IDs,
 * using a depth-first search. At each host it offers two kinds of next step. The first is a
 * primary-redundancy static connection from the net table that carries the requested signals. The
 * second is a transmit connection built from compatible dynamic ports. Hosts already on the
 * current path are skipped. FindRoutes is a lazy recursive iterator that shares one route stack
 * and the visitedHosts list, so a host stays marked only while the search is below it. Dispose
 * drops the two registry references.
 */
#region Using Directives

using Utils;

using PRIRORA.SolraLor.Connections;

using System.Collections.Generic;
using System.Linq; 

#endregion Using Directives

namespace PRIRORA.SolraLor
{
    internal sealed class ComponentSiteRegistryTree :
      OutlineContextStubLoader
    {
        #region Constructors
        public ComponentSiteRegistryTree(NetTable netTable,
          DynamicPortsRegistry dynamicPorts,
          HostID source,
          HostID destination,
          Signals signals)
        {
            this.netTable = netTable;
            this.dynamicPorts = dynamicPorts;
            this.source = source;
            this.destination = destination;
            this.signals = signals;
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// Limits how deep the search recurses. A route is extended only while it holds fewer than
        /// MaxHops connections. With the default of 0, only one-connection routes straight to the
        /// destination are yielded; with 2, routes of one or two connections are yielded.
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
        /// <summary>
        /// Each enumeration starts a new search from the source with an empty route, and results
        /// are produced as the caller iterates.
        /// </summary>
        public IEnumerable<ConnectionID[]> ClearRegistryAndTestStream
        {
            get
            {
                return this.FindRoutes(this.source, new Stack<ConnectionID>());
            }
        }
        #endregion Properties
        #region Methods
        private IEnumerable<ConnectionID[]> FindRoutes(HostID host,
          Stack<ConnectionID> route)
        {
            // Marking the host before its candidates are queried stops routes from looping back
            // through it. The finally unmarks it when this level finishes or the enumerator is
            // disposed early, so sibling branches can still pass through it.
            this.visitedHosts.Add(host);
            try
            {
            IEnumerable<ConnectionID>[] candidates = new IEnumerable<ConnectionID>[2];
            candidates[0] = this.GetStaticConnections(host);
            candidates[1] = this.GetDynamicConnections(host);
            // Both candidate queries are deferred LINQ, so their visitedHosts checks run when they
            // are enumerated rather than when they are built.
            foreach (ConnectionID connection in FileTypeStubLoader.ConnectWindow(candidates))
            {
                route.Push(connection);
                HostID nextHost = connection.To.HostID;
                if (nextHost == this.destination)
                {
                    // A stack enumerates newest first, so Reverse puts the connections in
                    // source-to-destination order. ToArray copies them because the stack keeps
                    // changing after the yield.
                    yield return route.Reverse().ToArray();
                }
                else if (route.Count < this.MaxHops)
                {
                    foreach (ConnectionID[] subRoute in this.FindRoutes(nextHost, route))
                    {
                        yield return subRoute;
                    }
                }
                // Popping after the recursion restores the route for the next candidate at this
                // level.
                route.Pop();
            }
            }
            finally
            {
                this.visitedHosts.Remove(host);
            }
        }
        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            // Pairs each of the host's dynamic ports for the signals with every compatible port on
            // another, unvisited host, as a transmit-direction connection.
            return from terminal in this.dynamicPorts.GetDynamicPorts(host, this.signals)
                   from port in this.dynamicPorts.GetAllCompatiblePorts(terminal)
                   where port.HostID != host
                   where !this.visitedHosts.Contains(port.HostID)
                   select new ConnectionID(terminal, port, SignalFlows.Tx);
        }
        private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            // Connections of any redundancy rank other than Primary are never followed.
            return from connection in this.netTable.BatchBuildCommandAndTestStream
                   where connection.FromTerminal.HostID == host
                         && !this.visitedHosts.Contains(connection.ToTerminal.HostID)
                         && connection.CarriesSignalTypes(this.signals)
                         && connection.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.Primary)
                   select connection.NetID;
        }
        protected override void Dispose(bool disposing)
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
                base.Dispose(disposing);
            }
        }
        #endregion Methods

        #region Fields
        private NetTable netTable;
        private DynamicPortsRegistry dynamicPorts;
        private readonly HostID source;
        private readonly HostID destination;
        private readonly Signals signals;
        private ushort maxHops;
        /// <summary>
        /// Holds the hosts on the current path. It is a List, so each Contains check scans at most
        /// the length of that path.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();
        #endregion Fields
    }
}
