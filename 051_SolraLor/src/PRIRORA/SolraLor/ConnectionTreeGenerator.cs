using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Generates a tree of connections that matches given criteria.
    /// </summary>
    internal sealed class ConnectionTreeGenerator : DisposableObject
    {



        /// <summary>
        /// Set the maximum number of hops a discovered SolraLor
        /// connection may go through in order to reach the destination.
        /// </summary>
        public ushort MaxHops { get; set; }


        /// <summary>
        /// A list of devices that are marked as "visited" during the traversal.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();

        private NetTable table;


        private DynamicPortsRegistry dynPortTable;


        private readonly HostID start;
        private readonly HostID end;
        private readonly Signals signals;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionTreeGenerator"/> class.
        /// </summary>
        /// <param name="table">An <see cref="NetTable"/> containing devices
        /// to use during the static SolraLor traversal.</param>
        /// <param name="dynPorts">The registry of dynamic ports to use during the traversal.</param>
        /// <param name="start">The host to start the graph traversal at.</param>
        /// <param name="end">The host at which a path ends.</param>
        /// <param name="signalTypes">The <see cref="Signals"/> that all connections must support
        /// in order that they may be included in the resulting tree.</param>
        public ConnectionTreeGenerator(NetTable table, DynamicPortsRegistry dynPorts, HostID start, HostID end,
            Signals signalTypes)
        {
            this.table = table;
            this.dynPortTable = dynPorts;
            this.start = start;
            this.end = end;
            this.signals = signalTypes;
        }

        /// <summary>
        /// Generates a tree of connections.
        /// </summary>
        public IEnumerable<ConnectionID[]> Paths
        {
            // Each enumeration starts a fresh search from start with an empty path stack.
            get { return this.FindPaths(start, new Stack<ConnectionID>()); }
        }


        /// <summary>
        /// Determines the graph of unique leg combinations between 2 hosts that
        /// should be taken into account during pathing.
        /// </summary>
        /// <param name="current">The current host.</param>
        /// <param name="priorPath">The connections taken so far.</param>
        /// <returns>A graph (IEnumerable of arrays of <see cref="ConnectionID"/>) of all paths
        /// between <see cref="start"/> and <see cref="end"/>.</returns>
        private IEnumerable<ConnectionID[]> FindPaths(HostID current, Stack<ConnectionID> priorPath)
        {
            // Marking the current host visited keeps the search from revisiting a host on the same
            // path, which prevents cycles; it is removed again on the way out so other branches
            // may pass through it.
            this.visitedHosts.Add(current);
            try
            {
            //Get all of the possible paths out.
            foreach (ConnectionID connectionId in Enumerables.Flatten(GetStaticConnectionIDs(current), GetDynamicConnectionIDs(current)))
            {

                // The stack holds the path in reverse order, last leg on top.
                priorPath.Push(connectionId);

                HostID destination = connectionId.To.HostID;

                //Early out if we've reached the destination.
                if (destination == this.end)
                {
                    // Reverse gives the legs from start to end; ToArray copies them before the
                    // stack is changed again.
                    yield return priorPath.Reverse().ToArray();
                    priorPath.Pop();
                    // The search never continues past end, so a path contains end only as its
                    // final host.
                    continue;
                }

                //Don't bother if we've reached our hop limit.
                if (priorPath.Count >= this.MaxHops)
                {
                    priorPath.Pop();
                    continue;
                }


                //Recurse on every possible branch sprouting from the current one.
                foreach (ConnectionID[] path in FindPaths(destination, priorPath))
                {
                    yield return path;
                }

                priorPath.Pop();

            }

            }
            finally
            {
            // Runs when the enumeration completes or is stopped early, so no host stays
            // marked as visited.
            this.visitedHosts.Remove(current);
            }
        }


        /// <summary>
        /// Gets all main static connections originating at the specified host.
        /// </summary>
        /// <param name="host">The host to get connections for.</param>
        /// <returns>Static connections originating at the given host.</returns>
        private IEnumerable<ConnectionID> GetStaticConnectionIDs(HostID host)
        {
            // Only main-rank connections carrying all requested signal types to unvisited hosts
            // are offered as legs.
            return from conn in table.Connections
                   where ((conn.FromTerminal.HostID == host)
                     && (!this.visitedHosts.Contains(conn.ToTerminal.HostID))
                     && (conn.CarriesSignalTypes(signals))
                     && (conn.Redundancy.Equals(RedundancyRank.Main)))
                   select conn.NetID;
        }

        /// <summary>
        /// Gets all of the dynamic connection legs at the specified host.
        /// </summary>
        /// <param name="host">The <see cref="HostID"/> of the host to query.</param>
        /// <returns>All <see cref="ConnectionID"/> legs from the dynamic ports of
        /// the given host to compatible ports on other hosts.</returns>
        private IEnumerable<ConnectionID> GetDynamicConnectionIDs(HostID host)
        {
            // Each dynamic port of the host is paired with every compatible port on another
            // unvisited host, giving one transmit leg per pair.
            var ret = from leg in dynPortTable.GetDynamicPorts(host, signals)
                      from to in this.dynPortTable.GetAllCompatiblePorts(leg)
                      where (to.HostID != host)
                      where (!this.visitedHosts.Contains(to.HostID))
                      select new ConnectionID(leg, to, SignalFlows.Tx);

            // Deferred query, so visitedHosts is read as it stands when the leg list is
            // enumerated.
            return ret;
        }

        /// <summary>
        /// Releases resources held by the <see cref="ConnectionTreeGenerator"/>.
        /// </summary>
        /// <param name="disposeManagedResources">If True, nulls the managed references
        /// held by this object before the base class is disposed.</param>
        protected override void Dispose(bool disposeManagedResources)
        {
            try
            {
                if (disposeManagedResources)
                {
                    dynPortTable = null;
                    table = null;

                }
            }
            finally
            {
                base.Dispose(disposeManagedResources);
            }

        }


    }
}
