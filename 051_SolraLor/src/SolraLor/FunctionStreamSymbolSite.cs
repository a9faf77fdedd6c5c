/*
 * Works out which host and sub-host addresses to drop before snapshotted data loads. Construction
 * fixes two protected addresses: the address of the local net table id and the address of the
 * logicals host. Each read of SaveStream builds a fresh set from two sources: every host in
 * HostsManager.AllHosts that is neither protected nor Online, and every sub-host address from the
 * sub-host domain provider.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using Host = PRIRORA.SolraLor.Domains.Host;


namespace SolraLor
{
    /// <summary>
    /// Collects the addresses of hosts and sub-hosts that are dropped before snapshotted data is loaded.
    /// </summary>
    internal sealed class FunctionStreamSymbolSite
    {
        private readonly HashSet<Address> protectedAddresses;

        internal FunctionStreamSymbolSite()
        {
            protectedAddresses = new HashSet<Address>
            {
                new Address(NetTableProvider.NetTable.LocalId),
                LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
        }

        public HashSet<Address> SaveStream
        {
            // The HashSet removes any address that both sources yield.
            get { return new HashSet<Address>(EnumerateAddressesToDeregister()); }
        }

        private IEnumerable<Address> EnumerateAddressesToDeregister()
        {
            foreach (Address address in HostsManager.AllHosts.Where(ShouldDeregister).Select(host => host.Address))
            {
                yield return address;
            }

            // Sub-host addresses are added without the protection check or the status check that
            // hosts go through.
            foreach (Address address in LogicalDomainsProviders.Instance.SubHostDomainsProvider.NavigateDomain.Select(subHost => subHost.Address))
            {
                yield return address;
            }
        }

        private bool ShouldDeregister(Host host)
        {
            if (protectedAddresses.Contains(host.Address))
            {
                return false;
            }

            // Only Online hosts are kept. A host with any other status is dropped.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
