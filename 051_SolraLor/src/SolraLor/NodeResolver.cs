using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	/// <summary>
	/// 	Collects the network addresses that are taken when resolving the node requested to join by a host.
	/// </summary>
	internal sealed class NodeResolver
	{
		#region Implementation

		internal NodeResolver()
		{
            // The local net-table ID and the logicals host's address never count as taken, even
            // when their hosts are not online.
            localAddresses = new HashSet<Address>
            {
                new Address(NetTableProvider.NetTable.LocalId),
                LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
		}

        private readonly HashSet<Address> localAddresses;

        public HashSet<Address> JoinPlugin
        {
            // A new set on every read, so callers may change it freely; duplicates from the two
            // sources collapse into one entry.
            get { return new HashSet<Address>(GetTakenAddresses()); }
        }

        /// <summary>
        /// Lazy: subhost addresses from the join memory come first, then those of all hosts that
        /// pass IsAddressSource.
        /// </summary>
        private IEnumerable<Address> GetTakenAddresses()
        {
			// Local LogicalHost's IP addresses
			foreach (var subhost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.JoinMemory.Select(c => c.Address))
                yield return subhost;

			// Addresses of non-local hosts that are not online
			foreach (var host in HostsManager.AllHosts.Where(IsAddressSource).Select(c => c.Address))
			    yield return host;
        }

        /// <summary>
        /// 	Returns whether the address of the given Host counts as taken: it is not a local
        /// 	address and the host is not online.
        /// </summary>
        private bool IsAddressSource(Host host)
        {
            if (localAddresses.Contains(host.Address))
            {
                return false;
            }
			// Any state other than Online, Unknown included, marks the address as taken.
			return host.NetStatus != NetworkStatus.Online;
		}

		#endregion
	}
}
