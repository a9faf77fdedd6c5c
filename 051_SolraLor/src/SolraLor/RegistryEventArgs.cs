/*
 * Gathers addresses that may be deregistered: every host whose status is not Online, and every
 * subhost listed by the logical subhost provider. Hosts at reserved addresses are excluded; those
 * are the local net-table ID and the logicals host, fixed at construction.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	internal sealed class RegistryEventArgs
	{
		internal RegistryEventArgs()
		{
			reservedAddresses = new HashSet<Address>
			{
				new Address(NetTableProvider.NetTable.LocalId),
				LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address,
			};
		}


		public HashSet<Address> AttachCondition
		{
			get
			{
				// Built fresh on each read, so an address yielded by both loops appears once.
				return new HashSet<Address>(EnumerateAddresses());
			}
		}


		private IEnumerable<Address> EnumerateAddresses()
		{
			foreach (var address in HostsManager.AllHosts.Where(IsRemovableHost).Select(host => host.Address))
			{
				yield return address;
			}
			foreach (var address in LogicalDomainsProviders.Instance.SubHostDomainsProvider.NavigateContext.Select(subHost => subHost.Address))
			{
				yield return address;
			}
		}


		private bool IsRemovableHost(Host host)
		{
			if (reservedAddresses.Contains(host.Address))
			{
				return false;
			}
			return !(host.NetStatus == NetworkStatus.Online);
		}


		private readonly HashSet<Address> reservedAddresses;
	}
}
