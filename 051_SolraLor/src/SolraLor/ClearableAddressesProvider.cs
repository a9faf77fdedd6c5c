/*
 * Computes which domain addresses get cleared. It takes every host from the hosts manager that is
 * neither online nor one of two excluded addresses, plus the address of every item in the sub-host
 * domains provider's EditXmlFile sequence. The exclusion set is fixed when the provider is
 * constructed, but the hosts are enumerated again on each read of AddressesToClear.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor.Snapshotting;

    internal sealed class ClearableAddressesProvider
    {
        private readonly HashSet<global::PRIRORA.SolraLor.Address> excludedAddresses;

        internal ClearableAddressesProvider()
        {
            // The local net table id and the logicals host address are read once here, so later
            // changes to either are not seen by this provider.
            this.excludedAddresses = new HashSet<global::PRIRORA.SolraLor.Address>
            {
                new global::PRIRORA.SolraLor.Address(global::PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
                global::PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
        }

        public global::System.Collections.Generic.HashSet<global::PRIRORA.SolraLor.Address> AddressesToClear
        {
            get
            {
                // Each read builds a new set, so an address that appears both as a host and as a
                // sub-host is kept only once.
                return new global::System.Collections.Generic.HashSet<global::PRIRORA.SolraLor.Address>(this.EnumerateAddressesToClear());
            }
        }

        private IEnumerable<global::PRIRORA.SolraLor.Address> EnumerateAddressesToClear()
        {
            foreach (var hostAddress in global::PRIRORA.SolraLor.CoreComponentsImporter.HostsManager.AllHosts.Where(this.IsClearable).Select(v => v.Address))
            {
                yield return hostAddress;
            }

            // Sub-host addresses skip IsClearable, so neither the exclusion set nor online status
            // filters them.
            foreach (var subHostAddress in global::PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance.SubHostDomainsProvider.EditXmlFile.Select(v => v.Address))
            {
                yield return subHostAddress;
            }
        }

        private bool IsClearable(global::PRIRORA.SolraLor.Domains.Host host)
        {
            if (this.excludedAddresses.Contains(host.Address))
            {
                return false;
            }
            // Any status other than Online counts as clearable, including Unknown.
            return !(host.NetStatus == global::PRIRORA.SolraLor.NetworkStatus.Online);
        }
    }
}
