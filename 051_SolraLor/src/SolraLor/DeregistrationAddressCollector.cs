using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Collects the addresses to deregister when snapshotted data is cleared.
    /// </summary>
    internal sealed class DeregistrationAddressCollector
    {
        /// <summary>
        /// Addresses of the local host and the logicals host, which are never deregistered.
        /// </summary>
        private readonly HashSet<Address> excludedAddresses;

        internal DeregistrationAddressCollector()
        {
            // The set is built once, when the collector is constructed, so the local and logicals
            // host addresses are read only at that moment.
            excludedAddresses = new HashSet<Address>
            {
                new Address(NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
        }

        /// <summary>
        /// Returns the addresses of all hosts that are not online (leaving out the local and logicals hosts)
        /// together with the addresses of all logical sub-hosts.
        /// </summary>
        public HashSet<Address> Addresses
        {
            get
            {
                // A new set is built on every read, so duplicates between hosts and sub-hosts
                // collapse and each caller gets its own copy.
                return new HashSet<Address>(CollectAddresses());
            }
        }

        /// <summary>
        /// Collect the addresses of the hosts to deregister, then those of the logical sub-hosts.
        /// </summary>
        private IEnumerable<Address> CollectAddresses()
        {
            foreach (var hostAddress in from host in HostsManager.AllHosts
                    where IsRemovable(host)
                    select host.Address)
            {
                yield return hostAddress;
            }
            // Logical sub-hosts are always returned, whatever their network status.
            foreach (var hostAddress in from subHost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.PublishConnection
                    select subHost.Address)
            {
                yield return hostAddress;
            }
        }

        /// <summary>
        /// Checks whether a <see cref="Host"/> is to be deregistered.
        /// </summary>
        /// <param name="host"><see cref="Host"/> to check</param>
        /// <returns>True if the host is neither the local nor the logicals host and is not online. False otherwise.</returns>
        private bool IsRemovable(Host host)
        {
            if (excludedAddresses.Contains(host.Address))
            {
                return false;
            }
            // Any status other than Online counts as removable, including Unknown.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
