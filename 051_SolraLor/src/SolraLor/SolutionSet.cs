using PRIRORA.SolraLor;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Collects the addresses of the hosts and subhosts that are removed when snapshotted data is cleared.
    /// </summary>
    internal sealed class SolutionSet
    {
        /// <summary>
        /// Addresses of the local host and the logicals host, which are never removed.
        /// </summary>
        private readonly HashSet<Address> excludedAddresses =
            new HashSet<Address>
                {new Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
                 LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address};

        internal SolutionSet()
        {
        }

        /// <summary>
        /// Builds a new set on every read, so each read reflects the hosts and subhosts present at
        /// that moment; duplicate addresses collapse into one entry.
        /// </summary>
        public HashSet<Address> ProcessTextFile
        {
            get
            {
                return new HashSet<Address>(GetAddressesToRemove());
            }
        }

        private IEnumerable<Address> GetAddressesToRemove()
        {
            // Hosts are removed only when they are not online and are neither the local host nor
            // the logicals host.
            foreach (var address in from host in CoreComponentsImporter.HostsManager.AllHosts where IsRemovable(host) select host.Address)
            {
                yield return address;
            }
            // Every subhost from the deployment is included, whatever the online status of its
            // parent host.
            foreach (var address in from subhost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.GenerateDeployment select subhost.Address)
            {
                yield return address;
            }
        }

        private bool IsRemovable(Host host)
        {
            if (excludedAddresses.Contains(host.Address))
            {
                return false;
            }
            // Any status other than Online, including Unknown, makes the host removable.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
