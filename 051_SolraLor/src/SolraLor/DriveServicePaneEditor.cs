/*
 * Enumerates loop-free chains of connections that carry the requested signal types from one host
 * to another, within a hop limit. The caller sets MaxHops and then enumerates ResolveSolution,
 * which runs a lazy depth-first search. At each host the search takes static net-table links
 * first, then dynamic port pairs. It skips hosts already on the current path, using the shared
 * accessedHosts list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor {

    internal sealed class DriveServicePaneEditor : DisposableObject {

        /// <summary>
        /// The table and registry must be non-null and the two hosts must differ; signalTypes is
        /// not checked here but filters both kinds of link.
        /// </summary>
        public DriveServicePaneEditor(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID beginHost, HostID endHost, Signals signalTypes)
        {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");

            this.netTable = netTable;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.beginHost = beginHost;
            this.endHost = endHost;
            this.signalTypes = signalTypes;
        }


        /// <summary>
        /// Counted in links: a path is extended only while it holds fewer than MaxHops links, so
        /// MaxHops 2 allows at most two links, and the default 0 acts like 1, giving only direct
        /// links to the end host.
        /// </summary>
        public ushort MaxHops
        {
            get { return maxHops; }
            set { maxHops = value; }
        }

        public IEnumerable<ConnectionID[]> ResolveSolution
        {
            // Each read starts a fresh lazy search with an empty stack; nothing runs until the
            // result is enumerated.
            get { return FindUnprocessedOutputsRecursive(beginHost, new Stack<ConnectionID>()); }
        }


        private IEnumerable<ConnectionID[]> FindUnprocessedOutputsRecursive(HostID hostID, Stack<ConnectionID> currentPath)
        {
            // The host is marked before the candidate queries are enumerated, so their lazy
            // filters exclude it and no path comes back to a host it already passed.
            accessedHosts.Add(hostID);
            try
            {
            foreach (ConnectionID connectionID in Enumerables.Flatten<ConnectionID>(new[] { FindPossibleStaticConnections(hostID), FindPossibleDynamicConnections(hostID) }))
            {
                currentPath.Push(connectionID);
                HostID outHostID = connectionID.To.HostID;
                if (outHostID == endHost)
                {
                    // The stack enumerates newest first, so reversing gives begin-to-end order,
                    // and the copy is not changed by later pushes.
                    yield return currentPath.Reverse().ToArray();
                }
                else
                {
                    if (currentPath.Count < MaxHops)
                    {
                        foreach (ConnectionID[] foundPath in FindUnprocessedOutputsRecursive(outHostID, currentPath))
                        {
                            yield return foundPath;
                        }
                    }
                }
                // The link is popped only after the lazy recursion has been fully enumerated, so
                // callers that stop iterating early leave the stack partly filled; the visited
                // list is cleared when the enumeration is disposed.
                currentPath.Pop();
            }
            }
            finally
            {
                // Removing the host in finally lets sibling branches pass through it again.
                accessedHosts.Remove(hostID);
            }
        }

        private IEnumerable<ConnectionID> FindPossibleDynamicConnections(HostID hostID)
        {
            // Pairs each dynamic port of this host with every compatible port on another host that
            // is not on the path, as a new transmit-direction connection.
            return dynamicPortsRegistry.GetDynamicPorts(hostID, signalTypes).SelectMany(port => dynamicPortsRegistry.GetAllCompatiblePorts(port).Where(candidatePort => candidatePort.HostID != hostID).Where(candidatePort => !accessedHosts.Contains(candidatePort.HostID)).Select(foundPort => new ConnectionID(port, foundPort, SignalFlows.Tx)));
        }

        private IEnumerable<ConnectionID> FindPossibleStaticConnections(HostID hostID)
        {
            // A static link qualifies only if it starts at this host, carries the signal types and
            // has RUN rank.
            return netTable.Connections.Where(connection => connection.FromTerminal.HostID == hostID && !accessedHosts.Contains(connection.ToTerminal.HostID) && connection.CarriesSignalTypes(signalTypes) && connection.Redundancy.Equals(Redundancy.RedundancyRank.RUN)).Select(connection => connection.NetID);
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


        private NetTable netTable;
        private DynamicPortsRegistry dynamicPortsRegistry;
        private readonly HostID beginHost;
        private readonly HostID endHost;
        private readonly Signals signalTypes;
        private ushort maxHops;

        private readonly List<HostID> accessedHosts = new List<HostID>();
    }

}
