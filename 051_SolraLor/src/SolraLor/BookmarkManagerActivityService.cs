/*
 * Lists, lazily and depth-first, every chain of connections that leads from the start host to the
 * target host. Each step draws on two sources: static connections from the net table, and dynamic
 * pairings of compatible ports, both filtered by the requested signals. A shared visited-host list
 * and a stack of connections carry the current branch through the recursion. MaxHops should be set
 * before the paths are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Enumerates the connection paths between two hosts, over static and dynamic connections.
    /// </summary>
    internal sealed class BookmarkManagerActivityService : DisposableObject
    {
        /// <summary>
        /// Holds the hosts on the branch being explored. The filters below read it so that a path
        /// never loops back to one of these hosts.
        /// </summary>
        private readonly List<HostID> visitedHosts = new List<HostID>();
        private NetTable netTable;

        private DynamicPortsRegistry dynamicPorts;
        private readonly HostID fromHost;
        private readonly HostID toHost;
        private readonly Signals signals;

        /// <summary>
        /// Recursion continues only while the path has fewer connections than this. With 3, a path
        /// can hold at most 3 connections. At the default 0, only direct connections are found.
        /// </summary>
        private ushort maxHops;

        public BookmarkManagerActivityService(NetTable netTable, DynamicPortsRegistry dynamicPorts, HostID fromHost, HostID toHost, Signals signals)
        {
            this.netTable = netTable;
            this.dynamicPorts = dynamicPorts;
            this.fromHost = fromHost;
            this.toHost = toHost;
            this.signals = signals;
        }

        public ushort MaxHops
        {
            get { return maxHops; }
            set { maxHops = value; }
        }
        
        public IEnumerable<ConnectionID[]> RebuildDeploymentAndClonePane
        {
            // Each read starts a fresh search from the start host with an empty path, and it runs
            // only as the result is enumerated.
            get { return FindPaths(fromHost, new Stack<ConnectionID>()); }
        }

        private IEnumerable<ConnectionID[]> FindPaths(HostID host, Stack<ConnectionID> path)
        {
            // The host is marked before its candidate queries run, because they check the visited
            // list while they are being iterated.
            visitedHosts.Add(host);
            try
            {
            IEnumerable<ConnectionID>[] candidates = new IEnumerable<ConnectionID>[]
                                                     {
                                                         GetStaticConnections(host),
                                                         GetDynamicConnections(host)
                                                     };
            foreach (ConnectionID connection in Enumerables.Flatten(candidates))
            {
                path.Push(connection);
                HostID nextHost = connection.To.HostID;
                if (nextHost == toHost)
                {
                    // A stack enumerates from its top, so reversing it gives the connections in
                    // order from the start host. ToArray takes a copy before the stack changes
                    // again.
                    yield return path.Reverse().ToArray();
                }
                else if (path.Count < MaxHops)
                {
                    foreach (ConnectionID[] fullPath in FindPaths(nextHost, path))
                        yield return fullPath;
                }
                // Removing the connection restores the path before the next candidate is tried.
                path.Pop();
            }
            }
            finally
            {
            // The finally block also runs when the caller stops enumerating early, so the host is
            // still unmarked.
            visitedHosts.Remove(host);
            }
        }

        private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
        {
            // Pairs each dynamic port of the host with every compatible port on another unvisited
            // host, and marks each pairing as Tx.
            return dynamicPorts.GetDynamicPorts(host, signals)
                               .SelectMany(
                                   port =>
                                   dynamicPorts.GetAllCompatiblePorts(port)
                                               .Where(terminal => terminal.HostID != host)
                                               .Where(terminal => !visitedHosts.Contains(terminal.HostID))
                                               .Select(
                                                   terminal =>
                                                   new ConnectionID(port,
                                                                              terminal, SignalFlows.Tx)));
        }
        
        private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
        {
            // Keeps only non-redundant static connections that leave this host, carry the signals
            // and lead to an unvisited host.
            return from connection in netTable.UnregisterTextFileAndClonePane
                   where connection.FromTerminal.HostID == host
                         && !visitedHosts.Contains(connection.ToTerminal.HostID)
                         && connection.CarriesSignalTypes(signals)
                         && connection.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.NonRedundant)
                   select connection.NetID;
        }
        
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    dynamicPorts = null;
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
