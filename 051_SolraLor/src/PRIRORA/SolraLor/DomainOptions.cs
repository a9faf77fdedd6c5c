using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Route finding between two hosts in the network
    /// </summary>
    internal sealed class DomainOptions : DisposableObject {
        /// <summary>
        /// Zero, the default, leaves route length unbounded.
        /// </summary>
        private ushort _MaxHops;
        private readonly HostID _BeginHost;
        private readonly HostID _EndHost;
        /// <summary>
        /// Hosts in the current path
        /// </summary>
        private readonly List<HostID> _HostsInPath = new List<HostID>();
        private readonly Signals _SignalsOption;

        private NetTable _NetTable;
        private DynamicPortsRegistry _DynamicPortsRegistry;

        public DomainOptions(NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID beginHostID, HostID endHostID, Signals signalsOption) {
            PriroraAssert.Assert(netTable != null, "netTable is null");
            PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
            // A route must have at least one hop, so identical ends are rejected.
            PriroraAssert.Assert(beginHostID != endHostID, "beginHost is the same as the endHost");

            _NetTable = netTable;
            _DynamicPortsRegistry = dynamicPortsRegistry;

            _BeginHost = beginHostID;
            _EndHost = endHostID;
            _SignalsOption = signalsOption;
        }

        /// <summary>
        /// Maximum allowed hops
        /// </summary>
        public ushort MaxHops {
            get { return _MaxHops; }
            set { _MaxHops = value; }
        }

        /// <summary>
        /// Returns an enumeration of currently available routes
        /// </summary>
        public IEnumerable<ConnectionID[]> OrderClient => FormatMenu(_BeginHost,new Stack<ConnectionID>()); 
        
        /// <summary>
        /// Finds all routes avaialble from the <paramref name="hostID"/>
        /// </summary>
        private IEnumerable<ConnectionID[]> FormatMenu(HostID hostID, Stack<ConnectionID> currentPath) {

            _HostsInPath.Add(hostID);
            try {
                // Direct links are listed before dynamic port connections, and both are filtered
                // against _HostsInPath at the time each is enumerated.
                var newConnections = Enumerables.Flatten(ViewDomain(hostID), ConnectAssistant(hostID));

                foreach(var connectionID in newConnections) {

                    currentPath.Push(connectionID);
                    {
                        // Get host at the end of the connection
                        var newConnectionHost = connectionID.To.HostID;

                        // Found a route
                        if(newConnectionHost == _EndHost) {
                            // Reverse the stack to get the hosts in correct order
                            var bleh = currentPath.Reverse();
                            // The stack yields its newest connection first, so Reverse puts the
                            // first hop at index 0; ToArray copies, so later Push and Pop calls do
                            // not change routes already returned.
                            yield return bleh.ToArray();
                        } else {

                            /*
                             * Abort if we are at a hop count limit
                             */
                            if(MaxHops == 0 || currentPath.Count < MaxHops) {
                                // Recursion shares this instance's _HostsInPath, and this
                                // enumerator is lazy, so a consumer must finish or dispose one
                                // enumeration of OrderClient before starting another, or the
                                // visited set mixes paths.
                                foreach(var route in FormatMenu(newConnectionHost, currentPath)) {
                                    yield return route;
                                }
                            }
                        }
                    }
                    // Pop after each branch so the stack again holds only the path up to this
                    // host; if enumeration stops early, this does not run, but the Remove below does.
                    currentPath.Pop();
                }
            } finally {
                // Removing on the way back lets the same host appear on a different route; it only
                // stops revisits within one path, so the search stays free of cycles.
                _HostsInPath.Remove(hostID);
            }
        }
        /// <summary>
        /// Finds connections to other hosts that are available via the dynamic ports
        /// </summary>
        private IEnumerable<ConnectionID> ConnectAssistant(HostID hostID) {
            return _DynamicPortsRegistry.GetDynamicPorts(hostID, _SignalsOption)
                                        .SelectMany(
                                            (remoteHandleSend) => _DynamicPortsRegistry.GetAllCompatiblePorts(remoteHandleSend)
                                                                                       .Where(
                                                                                           (terminal) => terminal.HostID != hostID)
                                                                                       .Where(
                                                                                           (terminal) => !_HostsInPath.Contains(terminal.HostID))
                                                                                       .Select(
                                                                                           (terminal) => new ConnectionID(remoteHandleSend, terminal, SignalFlows.Tx)));
        }
        /// <summary>
        /// Finds connections between <paramref name="hostID"/> and all other hosts in the network
        /// </summary>
        private IEnumerable<ConnectionID> ViewDomain(HostID hostID) {
            return _NetTable.Connections
                            .Where(
                                (conn) => {
                                    if(conn.FromTerminal.HostID == hostID) {
                                        if(!_HostsInPath.Contains(conn.ToTerminal.HostID)) {
                                            if(conn.CarriesSignalTypes(_SignalsOption)) {
                                                // Only primary links are used; links that do not
                                                // carry every requested signal type are dropped
                                                // first.
                                                return conn.Redundancy.Equals(Redundancy.RedundancyRank.Primary);
                                            }
                                        }
                                    }

                                    return false;
                                }
                            )
                            .Select(connection => connection.NetID)
                        ;
        }

        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if(canDisposeManagedResources) {
                    _DynamicPortsRegistry = null;
                    _NetTable = null;
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
