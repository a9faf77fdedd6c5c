namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.UtilsLib;
	using Connections = PRIRORA.SolraLor.Connections;

	/// <summary>
	/// Finds all paths of connections between a source host and a destination host
	/// that carry the given signals, up to a maximum number of hops.
	/// </summary>
	internal sealed class NetworkSettings : DisposableObject
	{
		private NetTable netTable;
		private Connections.DynamicPortsRegistry portsRegistry;

		private readonly HostID source;
		private readonly HostID destination;
		private readonly Signals signals;

		public NetworkSettings(NetTable netTable, Connections.DynamicPortsRegistry portsRegistry,
                                 HostID source, HostID destination, Signals signals)
		{
			this.netTable = netTable;
			this.portsRegistry = portsRegistry;

			this.source = source;
			this.destination = destination;
			this.signals = signals;
		}

		/// <summary>
		/// The maximum number of connections in a path.
		/// </summary>
		public ushort MaxHops
		{
			get { return maxHops; }
			set { maxHops = value; }
		}
		private ushort maxHops;

		/// <summary>
		/// The method returns an enumerable of arrays of ConnectionIDs.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Connections.ConnectionID[]> DetachBitmap
		{
			get
			{
				// Evaluated lazily: each enumeration starts a new search from the source with an
				// empty path.
				return FindPaths(source, new System.Collections.Generic.Stack<Connections.ConnectionID>());
			}
		}

		/// <summary>
		/// This method finds all paths between two nodes.
		/// </summary>
		private System.Collections.Generic.IEnumerable<Connections.ConnectionID[]> FindPaths
			 (HostID host, System.Collections.Generic.Stack<Connections.ConnectionID> path)
		{
			// Marks the host as on the current path so neither helper offers a link back into it,
			// which keeps every route free of cycles.
			visitedHosts.Add(host);
			try
			{
			var currentConnections = GetStaticConnections(host);
			var dataConnections = GetDynamicConnections(host);

			foreach (var connection in Enumerables.Flatten(currentConnections, dataConnections))
			{
				path.Push(connection);

				if (connection.To.HostID == destination)
				{
					// The stack holds the newest link on top, so it is reversed to yield the route
					// from source to destination.
					yield return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Reverse(path));
				}
				else if (path.Count < MaxHops)
				{
					foreach (var group in FindPaths(connection.To.HostID, path))
					{
						yield return group;
					}
				}

				// Pops the link after its branch is fully explored, so the shared stack matches
				// the path of the caller again.
				path.Pop();
			}
			}
			finally
			{
				// Frees the host so other branches may route through it; this state is shared, so
				// enumerations must not overlap.
				visitedHosts.Remove(host);
			}
		}
		private readonly System.Collections.Generic.List<HostID> visitedHosts = new System.Collections.Generic.List<HostID>();

		/// <summary>
		/// Helper method that connects the dynamic ports of a host to all compatible ports of unvisited hosts.
		/// </summary>
		private System.Collections.Generic.IEnumerable<Connections.ConnectionID> GetDynamicConnections(HostID host)
		{
			// Dynamic links always get the Tx flow and skip ports on the same host or on hosts
			// already on the path.
			return System.Linq.Enumerable.SelectMany(portsRegistry.GetDynamicPorts(host, signals),
											r => System.Linq.Enumerable.Select(
												System.Linq.Enumerable.Where(
													System.Linq.Enumerable.Where(portsRegistry.GetAllCompatiblePorts(r),
																				 t=>t.HostID != host),
													t => !visitedHosts.Contains(t.HostID)),
												t => new Connections.ConnectionID(r, t, SignalFlows.Tx)));
		}

		/// <summary>
		/// Helper method that returns the connections of the net table leaving a host towards unvisited hosts.
		/// </summary>
		private System.Collections.Generic.IEnumerable<Connections.ConnectionID> GetStaticConnections(HostID host)
		{
			// Only links at the default redundancy rank that carry all wanted signals count as
			// static hops.
			return System.Linq.Enumerable.Select(
					   System.Linq.Enumerable.Where(netTable.Connections,
													connection => connection.FromTerminal.HostID == host
																	&& !visitedHosts.Contains(connection.ToTerminal.HostID)
                                                                    && connection.CarriesSignalTypes(signals)
																	&& connection.Redundancy.Equals(default(PRIRORA.NetworkTypes.IODevice.RedundancyRank))),
					connection => connection.NetID);
		}

		/// <summary>
		/// disposal method
		/// </summary>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					portsRegistry = null;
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
