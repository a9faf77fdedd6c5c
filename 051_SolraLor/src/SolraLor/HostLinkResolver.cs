/*
 * Resolves domain lookups across linked hosts. A table maps each host ID to the host its lookups
 * should go to, and GetLinkedDomain moves an address onto that target host before it asks the
 * domains manager for the domain. Disposal empties the table and drops the manager reference.
 */
using System.Collections.Generic;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This facility allows linking multiple devices to each other such that lookups on a linked host
    ///  resolve to the domains of the host it is linked to.
    /// </summary>
    internal sealed class HostLinkResolver : DisposableObject
    {
        /// <summary>
        /// The key is the host named by an incoming address and the value is the host its lookups
        /// go to; a host mapped to itself counts as the source host.
        /// </summary>
        private Dictionary<HostID, HostID> linkedHosts;

        private DomainsManager domainsManager;

        public HostLinkResolver(Dictionary<HostID, HostID> linkedHosts, DomainsManager domainsManager)
        {
            this.linkedHosts = linkedHosts;
            this.domainsManager = domainsManager;
        }

        private static Address MapToHost(Address address, HostID hostId)
        {
            // Superimposes an address that holds only the target host ID onto the given address,
            // so the lookup happens under the linked host.
            return new Address(hostId).SuperimposeOn(address);
        }

        public Domain GetLinkedDomain(Address address, out bool isSourceHost)
        {
            isSourceHost = false;
            if (!linkedHosts.TryGetValue(address.HostID, out var hostId)) return null;
            if (hostId == address.HostID)
            {
                isSourceHost = true;
                return domainsManager.GetDomain(address);
            }
            return domainsManager.GetDomain(MapToHost(address, hostId));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The dictionary was stored by reference in the constructor, so clearing it
                    // also empties the caller's instance.
                    linkedHosts.Clear();
                    domainsManager = null;
                }
            }
            finally 
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
