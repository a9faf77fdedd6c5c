/*
 * Enumerates routes between two hosts in the NetManager's connection graph, each route a list of
 * connection IDs, by a lazy depth-first search. Only connections with the default redundancy rank
 * that carry the requested signals are followed. A connection's direction comes from its Tx flag.
 * The lineID list holds the hosts on the path being explored so the search never loops back onto
 * them; hosts are added as it descends and removed as it returns.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    internal class EditorInfo
    {
        private readonly NetManager activePath;
        /// <summary>
        /// Host the search starts from.
        /// </summary>
        private readonly ushort optionsPosition;
        /// <summary>
        /// Host a route must reach to be yielded.
        /// </summary>
        private readonly ushort messageSet;
        private readonly Signals lineCache;
        /// <summary>
        /// Hosts on the path currently being explored.
        /// </summary>
        private readonly List<ushort> lineID = new List<ushort>();

        public EditorInfo(NetManager activePath, ushort optionsPosition, ushort messageSet, Signals lineCache)
        {
            this.activePath = activePath;
            this.optionsPosition = optionsPosition;
            this.messageSet = messageSet;
            this.lineCache = lineCache;
        }

        /// <summary>
        /// Each read starts a fresh search from the start host with an empty path.
        /// </summary>
        public IEnumerable<List<ConnectionID>> SplitBuilder => CloseDevice(optionsPosition, new List<ConnectionID>());

        private IEnumerable<List<ConnectionID>> CloseDevice(ushort activePath, ICollection<ConnectionID> optionsPosition)
        {
            // With Tx set, the connection runs from terminal A to B, otherwise from B to A. Only
            // connections leaving the current host are kept, and never ones leading back to the
            // start or to a host already on the path.
            var menu = from connection in this.activePath.RebuildMenu.Connections
                       let transmits = connection.NetID.SignalFlows.HasFlag(SignalFlows.Tx)
                       let connectionData = new
                       {
                           Value = connection.NetID,
                           FromHost = transmits ? connection.TerminalA.HostID.Value : connection.TerminalB.HostID.Value,
                           ToHost = transmits ? connection.TerminalB.HostID.Value : connection.TerminalA.HostID.Value
                       }
                       where connectionData.FromHost == activePath
                             && !lineID.Contains(connectionData.ToHost)
                             && connectionData.ToHost != this.optionsPosition
                             && connection.Redundancy.Equals(default(RedundancyRank))
                             && connection.CarriesSignalTypes(lineCache)
                       select connectionData;

            foreach (var item in menu)
            {
                // Copying the prefix before appending gives every yielded route its own list, so
                // later steps do not change routes already handed out.
                var treeNode = new List<ConnectionID>(optionsPosition)
                {
                    item.Value
                };

                // The search still goes on past the destination; the destination is then in
                // lineID, so deeper branches cannot reach it again.
                if (item.ToHost == messageSet)
                    yield return treeNode;

                lineID.Add(item.ToHost);

                try
                {
                    foreach (var node in CloseDevice(item.ToHost, treeNode))
                        yield return node;
                }
                finally
                {
                    // The finally block also runs when a consumer stops enumerating early and
                    // disposes the iterator, so lineID is always restored.
                    lineID.Remove(item.ToHost);
                }
            }
        }
    }
}
