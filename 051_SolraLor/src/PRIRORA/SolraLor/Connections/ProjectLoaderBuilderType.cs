using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace PRIRORA.SolraLor.Connections
{
    /// <summary>
    /// A type which acts as a Host's point of access to the Connection tree and is
    /// able to build a routing tree for one given Host.
    /// </summary>
    internal sealed class ProjectLoaderBuilderType : EphemeralObject
    {
        #region Private members

        private NetTable netTable;
        private Connections.DynamicPortsRegistry dynamicPortsRegistry;
        private readonly HostID localHostID;
        private readonly HostID destinationHostID;
        private readonly Signals signalFlags;
        /// <summary>
        /// Hosts on the path currently being explored. Both link sources filter on this list, so a
        /// path never revisits a host and the search cannot loop.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();
        /// <summary>
        /// Defaults to zero; with zero, only direct connections to the destination are returned,
        /// because no recursion happens.
        /// </summary>
        private ushort maxHops;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct the ProjectLoaderBuilderType for the specified host.
        /// </summary>
        public ProjectLoaderBuilderType(NetTable networkTable, DynamicPortsRegistry dynamicPortsRegistry, HostID localHostID, HostID movedHostID, Signals signalFlags)
        {
            netTable = networkTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.localHostID = localHostID;
            destinationHostID = movedHostID;
            this.signalFlags = signalFlags;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The maximum length of paths to build in the routing tree.
        /// </summary>
        public UInt16 MaxHops
        {
            get { return maxHops; }
            set { maxHops = value; }
        }

        /// <summary>
        /// Enumerate all paths in the routing tree, as an array of ConnectionIDs.
        /// </summary>
        public IEnumerable<ConnectionID[]> TestStoreAndClearCommand
        {
            // Each enumeration starts a fresh search from the local host. The result is lazy, so
            // the visited list and prefix stack are only consistent while one enumeration runs at
            // a time.
            get { return FindPaths(localHostID, new Stack<ConnectionID>()); }
        }

        #endregion

        #region Private methods

        private IEnumerable<ConnectionID[]> FindPaths(HostID currentHostID, Stack<ConnectionID> prefix)
        {
            // Added before links are generated so that the filters exclude the current host as a
            // next hop.
            visitedHosts.Add(currentHostID);
            try
            {

            // Static links are tried before dynamic ones, so paths using fixed links come out
            // first for each host.
            foreach (var connID in Enumerables.Flatten(new[] { GetStaticConnections(currentHostID), GetDynamicConnections(currentHostID) }))
            {
                prefix.Push(connID);
                var nextHostID = connID.To.HostID;

                if (nextHostID == destinationHostID)
                {
                    // The stack enumerates newest-first, so reversing gives the path in travel
                    // order from the local host. Reaching the destination ends that branch; no
                    // path continues through it.
                    yield return prefix.Reverse().ToArray();
                }
                else if (prefix.Count < MaxHops)
                {
                    foreach (var path in FindPaths(nextHostID, prefix))
                    {
                        yield return path;
                    }
                }

                // Popping after the recursion restores the shared prefix for the next sibling
                // link; skipping it would leak links into later paths.
                prefix.Pop();
            }

            }
            finally
            {
            // Removing the host on the way back lets other branches pass through it, so every
            // simple path is found, not just the first.
            visitedHosts.Remove(currentHostID);
            }
        }

        /// <summary>
        /// Return an enumeration of the ConnectionIDs out of the passed-in node.
        /// </summary>
        /// <param name="origin"> The from node. </param>
        /// <returns> An enumeration of the ConnectionIDs out of the passed-in node. </returns>
        private IEnumerable<ConnectionID> GetDynamicConnections(HostID origin)
        {
            // Each dynamic port of the origin that matches the signal flags is paired with every
            // compatible port on another, unvisited host, giving a transmit-direction connection.
            return dynamicPortsRegistry.GetDynamicPorts(origin, signalFlags)
                .SelectMany(term => from other in dynamicPortsRegistry.GetAllCompatiblePorts(term)
                                    where other.HostID != origin
                                    where !visitedHosts.Contains(other.HostID)
                                    select new ConnectionID(term, other, SignalFlows.Tx));
        }

        #endregion

        #region Signal-related analysis stuff

        /// <summary>
        /// Find all of the Terminals that a given location connects to
        /// (Terminals that have the passed-in HostID).
        /// </summary>
        /// <param name="origin"> The HostID to test. </param>
        /// <returns> An enumeration over all connections which connect to specified location. </returns>
        private IEnumerable<ConnectionID> GetStaticConnections(HostID origin)
        {
            // Only links leaving the origin that carry the wanted signals and have redundancy rank
            // None are used, so redundant links do not produce duplicate paths.
            return from connection in netTable.UnregisterReferenceAndClearCommand
                   where connection.FromTerminal.HostID == origin
                   where !visitedHosts.Contains(connection.ToTerminal.HostID)
                   where connection.CarriesSignalTypes(signalFlags)
                   where connection.Redundancy.Equals(NetworkTypes.IODevice.RedundancyRank.None)
                   select connection.NetID;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                // References are dropped only on explicit disposal; the finally block still runs
                // base disposal on every path.
                if (!disposing)
                    return;
                dynamicPortsRegistry = null;
                netTable = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
