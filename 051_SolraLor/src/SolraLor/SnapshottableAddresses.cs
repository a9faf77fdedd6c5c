using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor {
    /// <summary>
    /// Only maintained for backwards-compatibility. We know we need to have these
    /// tokens created initially, regardless of the state of the SolraLor database.
    /// </summary>
    /// <remarks>
    /// This is due to endpoints typically log before the Proxy and Config has a
    /// chance to set the correct tokens in the NetTable.
    /// </remarks>
    internal sealed class SnapshottableAddresses {
        /// <summary>
        /// Addresses that are never cleared, whatever their network status: the local host from the
        /// NetTable and the logicals host.
        /// </summary>
        private readonly HashSet<Address> preservedAddresses;

        internal SnapshottableAddresses() {
            preservedAddresses = new HashSet<Address> {
                                                 new Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
                                                 LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
                                             };
        }

        /// <summary>
        /// A new set on every read, so the result reflects the hosts present at that moment and
        /// callers may modify it freely.
        /// </summary>
        public HashSet<Address> AddressesToClear => new HashSet<Address>(GetAddressesToClear());

        private IEnumerable<Address> GetAddressesToClear() {
            // Offline hosts outside the preserved set, plus every sub-host address; sub-hosts are
            // not filtered by status or preservation.
            return CoreComponentsImporter.HostsManager.AllHosts.Where(IsClearable).Select(host => host.Address)
                               .Concat(LogicalDomainsProviders.Instance.SubHostDomainsProvider.SubHosts.Select(subHost => subHost.Address));
        }

        private bool IsClearable(Host host) {
            // Preservation wins over status, so the local and logicals hosts stay even when
            // offline.
            if (preservedAddresses.Contains(host.Address)) return false;
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
