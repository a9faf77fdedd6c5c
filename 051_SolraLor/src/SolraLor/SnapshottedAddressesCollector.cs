/*
 * Works out which addresses a snapshot clear should remove: hosts that are not online, plus the
 * addresses of sub-hosts from DisableClient. The local net table address and the logicals host
 * address are excluded.
 */
namespace SolraLor {
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.CoreComponentsImporter;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    internal sealed class SnapshottedAddressesCollector {
        private readonly HashSet<Address> excludedAddresses;
        internal SnapshottedAddressesCollector() {
            // Built once per collector, so these two addresses are read when the collector is
            // constructed, not on each clear.
            excludedAddresses = new HashSet<Address> {
                new Address(NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
        }
        /// <summary>
        /// Each read makes a new set, and the set drops any address that both loops produce.
        /// </summary>
        public HashSet<Address> AddressesToClear => new HashSet<Address>(EnumerateAddressesToClear());
        private IEnumerable<Address> EnumerateAddressesToClear() {
            foreach (var address in from host in HostsManager.AllHosts where IsClearable(host) select host.Address) {
                yield return address;
            }
            // These sub-host addresses are yielded without the IsClearable check, so the exclusion
            // list does not filter them.
            foreach (var address in from subHost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.DisableClient select subHost.Address) {
                yield return address;
            }
        }

        private bool IsClearable(Host host) {
            if (excludedAddresses.Contains(host.Address)) {
                return false;
            }
            // Any status other than Online, including unknown, makes a non-excluded host
            // clearable.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
