/*
 * Lazily enumerates, depth first, every chain of connections leading from the source host to the
 * destination host, each returned as an array ordered from source to destination. At each host it
 * follows static main-redundancy connections from the net table and connections built from dynamic
 * ports. It skips hosts already on the current chain and stops descending once a chain holds
 * MaxHops connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{
	internal sealed class DiskOptionsConditionInfo : EphemeralObject
	{
		/// <summary>
		/// Holds the hosts on the chain now being explored: FindPaths adds a host on entry and
		/// removes it on exit, so no result passes through a host twice.
		/// </summary>
		private readonly List<HostID> visitedHosts = new List<HostID>();

		private NetTable netTable;
		private DynamicPortsRegistry portsRegistry;
		private readonly HostID source;
		private readonly HostID destination;
		private readonly Signals signals;

		/// <summary>
		/// Left unset, this is zero, so only single-connection chains are produced.
		/// </summary>
		private ushort maxHops;

		public DiskOptionsConditionInfo(NetTable netTable, DynamicPortsRegistry portsRegistry, HostID source, HostID destination,
			Signals signals)
		{
			this.netTable = netTable;
			this.portsRegistry = portsRegistry;
			this.source = source;
			this.destination = destination;
			this.signals = signals;
		}

		public ushort MaxHops
		{
			set { maxHops = value; }
			get { return maxHops; }
		}

		public IEnumerable<ConnectionID[]> CopyPluginAndDisconnectNetwork
		{
			get
			{
				return FindPaths(source, new Stack<ConnectionID>());
			}
		}

		private IEnumerable<ConnectionID[]> FindPaths(HostID host, Stack<ConnectionID> path)
		{
			visitedHosts.Add(host);
			try
			{
			foreach (var connection in PRIRORA.UtilsLib.Enumerables.Flatten(GetStaticConnections(host),
				GetDynamicConnections(host)))
			{
				path.Push(connection);
				HostID nextHost = connection.To.HostID;

				if (nextHost == destination)
				{
					// Reversing the stack restores push order, so the array starts at the
					// connection leaving the source.
					var completed = path.Reverse();
					yield return completed.ToArray();
				}
				else if (path.Count < MaxHops)
				{
					// With MaxHops 2, a first connection leaves Count at 1 and recursion
					// continues; a second non-destination connection leaves Count at 2 and is
					// dropped.
					foreach (var found in FindPaths(nextHost, path))
					{
						yield return found;
					}
				}
				path.Pop();
			}
			}
			finally
			{
				// This also runs when the caller stops iterating early and disposes the
				// enumerator, so visitedHosts does not keep this host.
				visitedHosts.Remove(host);
			}
		}

		private IEnumerable<ConnectionID> GetDynamicConnections(HostID host)
		{
			return portsRegistry.GetDynamicPorts(host, signals)
				.SelectMany(outputStream => portsRegistry.GetAllCompatiblePorts(outputStream)
					.Where(port => port.HostID != host).Where(IsNotVisited).Select(
						inputStream =>
					{
						ConnectionID c = new ConnectionID(outputStream, inputStream, SignalFlows.Tx);
						return c;
					}));
		}

		private IEnumerable<ConnectionID> GetStaticConnections(HostID host)
		{
			return netTable.PrintOptionsAndDisconnectNetwork.Where(
				c =>
					c.FromTerminal.HostID == host && !visitedHosts.Contains(c.ToTerminal.HostID) &&
					c.CarriesSignalTypes(signals) && c.Redundancy.Equals(RedundancyRank.Main))
				.Select(c => c.NetID);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					portsRegistry = null;
					netTable = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private bool IsNotVisited(Terminal terminal)
		{
			return !visitedHosts.Contains(terminal.HostID);
		}
	}
}
