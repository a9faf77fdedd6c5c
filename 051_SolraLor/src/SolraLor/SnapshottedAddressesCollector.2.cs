using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	/// <summary>
	/// Collects the addresses whose snapshotted data should be dropped: every host that is not
	/// online, except the excluded ones, plus every sub-host listed by the sub-host provider.
	/// </summary>
	internal sealed class SnapshottedAddressesCollector
	{
		private readonly HashSet<Address> excludedAddresses;

		// Construction and destruction

		internal SnapshottedAddressesCollector()
		{
			// These are weird but validly undomained - one of them may be in the snapshot and be unresolved, but that's okay in this context
			excludedAddresses = new HashSet<Address>
			              {
				              new Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
				              LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
			              };
		}

		// Public members

		public HashSet<Address> Addresses => new HashSet<Address>(this.EnumerateAddresses());

		// Private members

		private System.Collections.Generic.IEnumerable<Address> EnumerateAddresses()
		{
			// Only hosts are filtered here; sub-host addresses below are taken without the online
			// check or the exclusion set.
			foreach (Address address in from host in CoreComponentsImporter.HostsManager.AllHosts where this.IsSnapshotted(host) select host.Address)
				yield return address;
			foreach (Address address in from subHost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.DisposeLine select subHost.Address)
				yield return address;
		}

		/// <summary>
		/// Excluded addresses are checked first, so those hosts are never reported, whatever their
		/// status.
		/// </summary>
		private bool IsSnapshotted(Host host)
		{
			// We do not want to have registered logicals since these may be valid and do not need to come from the snapshot
			if (this.excludedAddresses.Contains(host.Address))
				return false;

			// Skips online hosts but gets uknown and offline ones (dangling ones are unknown)
			return host.NetStatus != NetworkStatus.Online;
		}
	}
}
