namespace SolraLor {
  using System.Collections.Generic;
  using System.Linq;

  using PRIRORA.SolraLor;
  using PRIRORA.SolraLor.Connections;
  using PRIRORA.NetworkTypes.IODevice;

  /// <summary>
  /// Manages search functionality for Function Manager.
  /// </summary>
  internal class FunctionManager { // Must come before any nested classes
    /// <summary>
    /// The ConnectionManager on which the search operations are performed.
    /// </summary>
    private readonly NetManager _netManager;

    /// <summary>
    /// A source HostID.
    /// </summary>
    private readonly ushort _sourceHost;

    /// <summary>
    /// A destination HostID.
    /// </summary>
    private readonly ushort _destinationHost;

    /// <summary>
    /// A SignalType.
    /// </summary>
    private readonly Signals _signalTypes;
    
    /// <summary>
    /// Representation of states when connection searching.
    /// </summary>
    private readonly List<ushort> _visitedHosts = new List<ushort>();

    /// <summary>
    /// Initialize a new instance of this class.
    /// </summary>
    /// <param name="netManager"></param>
    /// <param name="sourceHost"></param>
    /// <param name="destinationHost"></param>
    /// <param name="signalTypes"></param>
    public FunctionManager(NetManager netManager, ushort sourceHost, ushort destinationHost, Signals signalTypes) {
      this._netManager = netManager;
      this._sourceHost = sourceHost;
      this._destinationHost = destinationHost;
      this._signalTypes = signalTypes;
    }

    /// <summary>
    /// Each enumeration starts a fresh depth-first search from the source host with an empty path,
    /// and routes are produced lazily as the caller iterates. Hosts on the current path are held in
    /// the visited list, so no route visits a host twice.
    /// </summary>
    public IEnumerable<List<ConnectionID>> SearchComponent { get { return FindRoutes(_sourceHost, new List<ConnectionID>()); } }

    /// <summary>
    /// Determines all possible routes between the designated hosts.
    /// Allows a client or server to find the best possible path between designated hosts.
    /// 
    /// This function performs a depth-first search; it may or may not return
    /// a shortest/quickest/most efficient/etc path.
    /// </summary>
    /// <returns></returns>
    private IEnumerable<List<ConnectionID>> FindRoutes(ushort currentHost, ICollection<ConnectionID> path) {

      // We have arrived at the final node!!!
      if (currentHost == _destinationHost) {
        // The path is copied so that later extension of the caller's list can never change a route
        // already handed out. When the source equals the destination, the single result is an
        // empty route.
        yield return new List<ConnectionID>(path);
        // Reaching the destination ends this branch; routes that pass through the destination and
        // come back to it are never explored.
        yield break;
      }

      // Nodes that 'currentHost' is directly connected to.
      var currentChildren = _netManager.ConnectionTable
        .Select(QualifyConnection)
        .Select(ToRouteStream)
        // This current node is a predecessor to...
        .Where(cs => cs.connectionData.FromHost == currentHost
          && _visitedHosts.Contains(cs.connectionData.ToHost) == false
          && cs.f().connection.Redundancy.Equals(RedundancyRank.Primary)
          && cs.f().connection.CarriesSignalTypes(_signalTypes))
        .Select(ToNodeStream);

      // For each neighbour *that isn't 'uninteresting'*:
      _visitedHosts.Add(currentHost);
      try {
      foreach (var child in currentChildren) {
        // Generate an updated Queue that considers the adjacent node to be visited.
        var newPath = new List<ConnectionID>(path) { child.Connection };

        // If the last node added turns out to be a dead end, we need to pop it off the stack,
        // and try one of the other neighbouring children
        // until we get to a child node that doesn't provide as a deadend.

        // Build on the previously successful path and continue to seek out a path to the designated host.
        foreach (var possibleSuccessfulPath in FindRoutes(child.ToHost, newPath))
          yield return possibleSuccessfulPath;
      }
      } finally {
        _visitedHosts.Remove(currentHost);
      }

      // END (FindSpanningTrees)
    }

    /// <summary>
    /// Represents a raw connection qualified by it's ability
    /// to carry a certain kind of data.
    /// </summary>
    /// <param name="connection">The raw connection qualified by its ability.</param>
    /// <returns>The data-type-qualified raw connection.</returns>
    private static DiskLayout<Connection, bool> QualifyConnection(Connection connection) {
      // A connection whose flags include Tx is oriented from TerminalA to TerminalB. Any other
      // connection is read in the reverse direction, so every connection yields exactly one
      // directed edge.
      return new DiskLayout<Connection, bool>(connection, connection.NetID.SignalFlows.HasFlag(SignalFlows.Tx));
    }

    /// <summary>
    /// Converts a data-type-qualified raw connection
    /// to a stream within a route.
    /// </summary>
    /// <param name="qualified">The data-type-qualified raw connection.</param>
    /// <returns>The stream within a route.</returns>
    private static SelectionOptions<DiskLayout<Connection, bool>, NodeStream<ConnectionID, ushort, ushort>> ToRouteStream(DiskLayout<Connection, bool> qualified) {
      // For example, with TerminalA on host 3 and TerminalB on host 7, a Tx connection gives the
      // edge 3 to 7, and a non-Tx connection gives 7 to 3.
      return new SelectionOptions<DiskLayout<Connection, bool>, NodeStream<ConnectionID, ushort, ushort>>(
        qualified,
        new NodeStream<ConnectionID, ushort, ushort>(
          qualified.connection.NetID,
          qualified.transmits ? qualified.connection.TerminalA.HostID.Value : qualified.connection.TerminalB.HostID.Value,
          qualified.transmits ? qualified.connection.TerminalB.HostID.Value : qualified.connection.TerminalA.HostID.Value
          )
        );
    }

    /// <summary>
    /// Returns a node stream; removes the connection descriptor
    /// (which ends up being boolean) and the connection.
    /// </summary>
    /// <param name="enriched">The data enriched node stream.</param>
    /// <returns>A mundane NodeStream.</returns>
    private static NodeStream<ConnectionID, ushort, ushort> ToNodeStream(SelectionOptions<DiskLayout<Connection, bool>, NodeStream<ConnectionID, ushort, ushort>> enriched) { return enriched.connectionData; }
  } // END class FunctionManager
} // END namespace SolraLor
