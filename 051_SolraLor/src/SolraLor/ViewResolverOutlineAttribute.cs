using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// This class yields the addresses of the hosts that may be removed when the snapshotted data is cleared.
    /// </summary>
    internal sealed class ViewResolverOutlineAttribute
    {
        /// <summary>
        /// Initialise a new instance, protecting the local host and the logicals host from removal.
        /// </summary>
        internal ViewResolverOutlineAttribute()
        {
            // A set, so the two addresses may coincide without harm.
            protectedAddresses = new HashSet<Address>
            {
                new Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
                LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            };
        }

        /// <summary>
        /// Gets a new set of the addresses that may be removed.
        /// </summary>
        public HashSet<Address> ReplacePage
        {
            get
            {
                // Each read re-enumerates the live hosts and subhosts and returns a fresh set; a
                // subhost address equal to a host address appears once.
                return new HashSet<Address>(EnumerateRemovableAddresses());
            }
        }

        /// <summary>
        /// Enumerates the addresses of the removable hosts, followed by those of the logical subhosts.
        /// </summary>
        private IEnumerable<Address> EnumerateRemovableAddresses()
        {
            // Only top-level hosts are filtered; protected or online hosts stay.
            foreach (Address address in CoreComponentsImporter.HostsManager.AllHosts.Where(IsRemovable).Select(host => host.Address))
                yield return address;

            // Every logical subhost is yielded with no protection or online check.
            foreach (Address address in LogicalDomainsProviders.Instance.SubHostDomainsProvider.BuildSelection.Select(subHost => subHost.Address))
                yield return address;
        }

        /// <summary>
        /// Predicate identifying hosts that are neither protected nor online.
        /// </summary>
        /// <param name="host">The host in question.</param>
        /// <returns>Whether the host may be removed.</returns>
        private bool IsRemovable(Host host)
        {
            if (protectedAddresses.Contains(host.Address))
                return false;

            // Any status other than Online, including Unknown, makes the host removable.
            return host.NetStatus != NetworkStatus.Online;
        }

        /// <summary>
        /// The addresses that must never be removed.
        /// </summary>
        private readonly HashSet<Address> protectedAddresses;
    }
}
