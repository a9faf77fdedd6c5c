using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Collects the addresses of hosts and sub-hosts that can be deregistered.
    /// </summary>
    internal sealed class ReferenceScopeActivityQueue
    {
        /// <summary>
        /// The local host and the logicals host are never deregistered, whatever their network
        /// status.
        /// </summary>
        private readonly HashSet<Address> excludedAddresses;

        internal ReferenceScopeActivityQueue()
        {
            // Both addresses are read once at construction, so a later change to the local id or
            // logicals host is not seen.
            excludedAddresses = new HashSet<Address>()
            {
                new Address(NetTableProvider.NetTable.LocalId),
                LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address,
            };
        }

        /// <summary>
        /// Gets all unregisterable hosts/sub-hosts, excluding the local host, the logicals host and online hosts.
        /// </summary>
        public HashSet<Address> FindStore => new HashSet<Address>(EnumerateUnregisterableAddresses());

        /// <summary>
        /// Enumerates the addresses returned by <see cref="FindStore"/>.
        /// </summary>
        private IEnumerable<Address> EnumerateUnregisterableAddresses()
        {
            // Hosts are filtered by status, but every sub-host is yielded without exclusion; the
            // set in FindStore removes duplicate addresses.
            foreach (var address in HostsManager.AllHosts.Where(IsUnregisterable).Select(host => host.Address))
            {
                yield return address;
            }

            foreach (var address in LogicalDomainsProviders.Instance.SubHostDomainsProvider.OpenFile.Select(subHost => subHost.Address))
            {
                yield return address;
            }
        }

        /// <inheritdoc cref="FindStore"/>
        private bool IsUnregisterable(Domains.Host host) => !excludedAddresses.Contains(host.Address) && host.NetStatus != NetworkStatus.Online;
    }
}
