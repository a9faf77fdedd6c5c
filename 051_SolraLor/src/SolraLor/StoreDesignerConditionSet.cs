using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
    
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
    


namespace SolraLor
{
    /// <summary>
    /// Enumerates the possible connection paths carrying a Signal through the network from one Host to a destination Host.
    /// </summary>
    internal sealed class StoreDesignerConditionSet : DisposableObject
    {

        public StoreDesignerConditionSet(NetTable prop, DynamicPortsRegistry destinations, HostID rootHost, HostID destinationHostId, Signals signal)
        {
            m_PropStore = prop;
            m_Destinations = destinations;

            m_RootHostId = rootHost;
            m_DestinationHostId = destinationHostId;
            m_Signal = signal;
        }
        
        
        public ushort MaxHops { get; set; }

        readonly HostID m_RootHostId;
        readonly HostID m_DestinationHostId;
        readonly Signals m_Signal;
        
        NetTable m_PropStore;
        DynamicPortsRegistry m_Destinations;

        readonly List<HostID> m_ValidatedHosts = new List<HostID>();

        /// <summary>
        /// Get all possible connection paths from the root host to the destination host
        /// </summary>
        public IEnumerable<ConnectionID[]> ConsecutiveConnectionPaths
        {
            get
            {
                // Lazy: each enumeration walks the network again using the shared visited list, so
                // two enumerations must not be interleaved. With MaxHops left at zero, only direct
                // connections to the destination are returned.
                return GetConsecutiveConnectionPaths(m_RootHostId, new Stack<ConnectionID>());
            }
        }

        /// <summary>
        /// Recursively yield all possible consequential connections from the given host.
        /// </summary>
        IEnumerable<ConnectionID[]> GetConsecutiveConnectionPaths(HostID hostId, Stack<ConnectionID> currentPropStore)
        {
            // Marks this host as on the current path so neither connection query offers it again
            // as a next hop; this is what keeps a route from revisiting a host.
            m_ValidatedHosts.Add(hostId);
            try
            {

            var hostConnections = GetDynamicPortConnections(hostId);
            var connectionToHost = GetNetConnections(hostId);

            // Fixed connections are tried before dynamic port connections.
            var concat = Enumerables.Flatten(connectionToHost, hostConnections);

            foreach (var storeMemory in concat)
            {
                currentPropStore.Push(storeMemory);
                
                var nextHostId = storeMemory.To.HostID;
                // A route ends at the first hop reaching the destination; paths never continue
                // through it.
                if (nextHostId == m_DestinationHostId)  // if we found the target
                {
                    // A Stack enumerates newest first, so reversing gives the order from the root
                    // host to the destination.
                    var reversed = currentPropStore.Reverse();  // reverse the memory stack to get the connections in the correct order from source to destination
                    yield return reversed.ToArray();            // return the correct array of connections
                }
                else if (currentPropStore.Count < MaxHops)       // Else if we did not yet exceed the maximum depth.
                {
                    foreach (var returnedPropStore in GetConsecutiveConnectionPaths(nextHostId, currentPropStore))
                    {
                        yield return returnedPropStore;
                    }
                }

                // Runs after the recursive results have been yielded, so the stack again holds
                // only the path up to this host before the next candidate is tried.
                currentPropStore.Pop(); // As we go back up the tree, we remove each node we visited as it is not longer part of the current path.
            }

            }
            finally
            {
                // Unmarks the host on the way back up, so other routes that branch elsewhere may still
                // pass through it.
                m_ValidatedHosts.Remove(hostId);
            }
        }

        IEnumerable<ConnectionID> GetDynamicPortConnections(HostID hostId)
        {
            return
                m_Destinations.GetDynamicPorts(hostId, m_Signal)
                    .SelectMany(sourcePort => m_Destinations.GetAllCompatiblePorts(sourcePort)
                        .Where(destinationPort => destinationPort.HostID != hostId)
                        .Where(destinationPort => !m_ValidatedHosts.Contains(destinationPort.HostID))
                        .Select(destinationPort => new ConnectionID(sourcePort, destinationPort, SignalFlows.Tx)));
        }

        IEnumerable<ConnectionID> GetNetConnections(HostID hostId)
        {
            return from connection in m_PropStore.Connections
                where connection.FromTerminal.HostID == hostId
                where !m_ValidatedHosts.Contains(connection.ToTerminal.HostID)
                where connection.CarriesSignalTypes(m_Signal)
                where connection.Redundancy.Equals(RedundancyRank.Primary)
                select connection.NetID;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the references are dropped; the table and registry are not disposed here.
                if (canDisposeManagedResources)
                {
                    m_Destinations = null;
                    m_PropStore = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
