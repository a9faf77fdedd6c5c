namespace SolraLor
{
	using System.Collections.Generic;
	using System.Linq;

	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;

	/// <summary>
	/// Used to get a set of hosts and their equivalent addresses in a snapshot that will be used to resolve
	/// a snapshotted host's ID, the set containing the address in the snapshot of the localhost and the logicals host,
	/// and any remote host addresses that weren <em>not</em> registered before the snapshot was taken.
	/// </summary>
	internal sealed class EmulatorContext
	{
		private readonly HashSet<PRIRORA.SolraLor.Address> excludedAddresses;

		/// <summary>
		/// Constructor; initialises an internal set of registered host addresses that are needed to resolve
		/// a host ID.
		/// </summary>
		internal EmulatorContext()
		{
			// The local host and the logicals host are never candidates, whatever their status.
			this.excludedAddresses = new HashSet<PRIRORA.SolraLor.Address>
			{
				new PRIRORA.SolraLor.Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId), 
				PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
			};
		}

		/// <summary>
		/// Gets a collection of hosts that are registered, plus any remote hosts that were not registered when
		/// the snapshot was taken.
		/// </summary>
		public HashSet<PRIRORA.SolraLor.Address> JoinPane
		{
			get
			{
				// Returns a new set on each read, so callers may change it without affecting later
				// reads.
				return new HashSet<PRIRORA.SolraLor.Address>(this.GetAddresses());
			}
		}

		/// <summary>
		/// Gets the addresses that are registered, plus any remote hosts that were not registered when
		/// the snapshot was taken.
		/// </summary>
		/// <returns>
		/// The addresses that are registered, plus any remote hosts that were not registered when
		/// the snapshot was taken.
		/// </returns>
		private IEnumerable<PRIRORA.SolraLor.Address> GetAddresses()
		{
			foreach (var host in CoreComponentsImporter
								.HostsManager
								.AllHosts
								.Where(this.IsCandidateHost)
								.Select(host => host.Address))
			{
				yield return host;
			}

			// Subhosts from UnregisterNetwork are added without the candidate filter.
			foreach (var address in PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance
										.SubHostDomainsProvider
										.UnregisterNetwork
										.Select(subHost => subHost.Address))
			{
				yield return address;
			}
		}

		/// <summary>
		/// Whether the host or one of its subhosts has been registered prior to a snapshot being chosen.
		/// </summary>
		/// <param name="host">
		/// The host to check.
		/// </param>
		/// <returns>
		/// Whether the host or one of its subhosts has been registered prior to a snapshot being chosen.
		/// </returns>
		private bool IsCandidateHost(Host host)
		{
			if (this.excludedAddresses.Contains(host.Address))
			{
				return false;
			}

			// Online hosts are excluded; only hosts not currently online are candidates.
			if (host.NetStatus == NetworkStatus.Online)
			{
				return false;
			}

			return true;
		}
	}
}
