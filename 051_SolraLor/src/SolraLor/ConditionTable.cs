using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// 	Contains extension methods for restoring snapshotted hosts.
	/// </summary>
	internal static class ConditionTable
	{
		#region Implementation

		/// <summary>
		/// 	Maps each snapshotted host that holds a host to a clone of that host.
		/// </summary>
		/// <param name="hosts"> The hosts as read from an earlier network snapshot. </param>
		/// <returns> A map from snapshotted hosts to their reconstructed (unregistered) hosts. </returns>
		public static Dictionary<SnapshottedHost, Host> ConnectConfig(this IEnumerable<SnapshottedHost> hosts)
		{
            // Snapshotted hosts without a Host are left out. Each key maps to a fresh clone that
            // is not yet registered. ToDictionary throws if the same snapshotted host occurs
            // twice.
            return (from host in hosts where host.Host != null select host).ToDictionary(c => c, (c => c.BuildCloneOfHost()));
		}

		/// <summary>
		/// 	Creates a converter from the resolved snapshotted hosts, mapping the ID of each
		/// 	host to the ID of its registered host.
		/// </summary>
		/// <param name="hosts"> The set of snapshotted hosts. </param>
		/// <param name="provider"> The domains manager. </param>
		/// <returns> </returns>
		public static OutlineConverter JoinPlugin(this IEnumerable<SnapshottedHost> hosts,
		                                                                             DomainsManager provider)
		{
			// Only resolved hosts are mapped, keyed by the snapshotted host ID. Two resolved hosts
			// with the same HostID make ToDictionary throw.
			return new OutlineConverter((from host in hosts where host.IsResolved select host).ToDictionary(c => c.Host.Address.HostID, c => c.RegisteredHostId), provider);
		}

		#endregion
	}
}
