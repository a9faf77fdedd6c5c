using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Represents a single path in the <see cref="NetTable"/>
    /// </summary>
    internal sealed class DomainAttributeEditorSerializer : DisposableObject
    {
        /// <summary>
        /// List of not-accessible hosts from this host ID
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();

        /// <summary>
        /// The current version of the table
        /// </summary>
        private NetTable netTable;

        /// <summary>
        /// <see cref="DynamicPortsRegistry"/> instance
        /// </summary>
        private DynamicPortsRegistry dynamicPortsRegistry;

        /// <summary>
        /// Source <see cref="HostID"/> of the route, for the <see cref="Host"/> trying to connect.
        /// </summary>
        private readonly HostID beginHost;

        /// <summary>
        /// Destination <see cref="HostID"/> of the route, for the <see cref="Host"/> trying to connect.
        /// </summary>
        private readonly HostID endHost;

        /// <summary>
        /// <see cref="Signals"/> filter.
        /// </summary>
        private readonly Signals signals;

        /// <summary>
        /// Maximum hops
        /// </summary>
        private ushort maxHops;

        public DomainAttributeEditorSerializer(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID beginHost, HostID endHost, Signals signals)
        {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            // The search treats reaching endHost as success, so a route from a host to itself is
            // rejected up front.
            PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");

            this.netTable = netTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.beginHost = beginHost;
            this.endHost = endHost;
            this.signals = signals;
        }

        /// <summary>
        /// Maximum hops
        /// 0 means only one-hop routes
        /// If this value is to high it may be extremely performance detrimental
        /// </summary>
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
        /// Searches for a partition through the network from 
        /// <see cref="beginHost"/> to <see cref="endHost"/>.
        /// </summary>
        /// <returns>An ordered set of all possible partitions from <see cref="beginHost"/> to <see cref="endHost"/>.</returns>
        public IEnumerable<ConnectionID[]> SearchPartitionAndReplaceBuilder
        {
            get
            {
                // Lazy: nothing is searched until the result is enumerated, and each enumeration
                // starts a fresh search from beginHost.
                return FindPartitions(beginHost, new Stack<ConnectionID>());
            }
        }

        /// <summary>
        /// Depth-first search that backtracks; path holds the connections taken so far, with the
        /// newest on top.
        /// </summary>
        private IEnumerable<ConnectionID[]> FindPartitions(HostID host, Stack<ConnectionID> path)
        {
            // Marks the host as on the current path so the candidate filters skip it and the
            // search cannot loop back through it.
            visitedHosts.Add(host);
            try
            {
            IEnumerable<ConnectionID>[] candidates =
            {
                StaticConnectionsFrom(host), DynamicConnectionsFrom(host)
            };

            // Candidates are filtered lazily against visitedHosts, so they reflect the path at the
            // moment each is pulled.
            foreach (ConnectionID id in Enumerables.Flatten(candidates))
            {
                path.Push(id);
                if (id.To.HostID == endHost)
                {
                    // A Stack enumerates top first, so reversing gives source-to-destination
                    // order: after pushing c1 then c2, the array is [c1, c2]. ToArray copies, so
                    // later pushes and pops do not change the route already returned.
                    yield return path.Reverse().ToArray();
                }
                else if (path.Count >= MaxHops)
                {
                    path.Pop();
                    continue;
                }
                else
                {
                    foreach (ConnectionID[] ids in FindPartitions(id.To.HostID, path))
                    {
                        yield return ids;
                    }
                }
                // Undoes the push after a match or a finished recursion so the next candidate
                // starts from the same path.
                path.Pop();
            }
            }
            finally
            {
            // Unmarks the host so other branches may route through it.
            visitedHosts.Remove(host);
            }
        }

        private IEnumerable<ConnectionID> DynamicConnectionsFrom(HostID host)
        {
            // Pairs each local dynamic port matching the signals with every compatible port on
            // another, unvisited host, giving one transmit connection per pair.
            return dynamicPortsRegistry.GetDynamicPorts(host, signals)
                .SelectMany(port => dynamicPortsRegistry.GetAllCompatiblePorts(port)
                    .Where(other => other.HostID != host)
                    .Where(other => !visitedHosts.Contains(other.HostID))
                    .Select(other => new ConnectionID(port, other, SignalFlows.Tx)));
        }

        private IEnumerable<ConnectionID> StaticConnectionsFrom(HostID host)
        {
            // Only main-rank static connections leaving this host are followed; backup connections
            // are never part of a route.
            return netTable.Connections.Where(connection =>
            {
                if (connection.FromTerminal.HostID == host)
                {
                    if (!visitedHosts.Contains(connection.ToTerminal.HostID) && connection.CarriesSignalTypes(signals))
                        return connection.Redundancy.Equals(RedundancyRank.Main);
                }

                return false;
            }).Select(connection => connection.NetID);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Drops the references so the table and registry are not kept alive by this
                    // object after disposal.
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
