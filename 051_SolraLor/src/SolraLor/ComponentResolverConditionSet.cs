using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Resolves domains through a mapping between host IDs.
    /// </summary>
    internal sealed class ComponentResolverConditionSet : DisposableObject
    {
        private Dictionary<HostID, HostID> hostIdMap;
        private DomainsManager domainsManager;
        public ComponentResolverConditionSet(Dictionary<HostID, HostID> hostIdMap, DomainsManager domainsManager)
        {
            this.hostIdMap = hostIdMap;
            this.domainsManager = domainsManager;
        }

        private static Address MapAddress(Address address, HostID mappedHostId) => new Address(mappedHostId).SuperimposeOn(address);

        /// <summary>
        /// Gets the mapped domain of the specified address.
        /// </summary>
        /// <param name="address">The address of a domain.</param>
        /// <param name="isSelfMapped">Outputs whether the address's host is mapped to itself.</param>
        /// <returns>Returns null if mapped domain does not exist.</returns>
        public Domain TestMenuAndPublishAssistant(Address address, out bool isSelfMapped)
        {
            isSelfMapped = false;
            // Hosts with no mapping entry resolve to null, and isSelfMapped stays false.
            if (!hostIdMap.TryGetValue(address.HostID, out HostID mappedHostId))
            {
                return null;
            }

            // A self-mapped address is looked up unchanged. The caller can tell this case from a
            // missing domain through isSelfMapped.
            if (mappedHostId == address.HostID)
            {
                isSelfMapped = true;
                return domainsManager.GetDomain(address);
            }

            // The mapped host ID is superimposed on the original address, so only the host part
            // changes.
            return domainsManager.GetDomain(MapAddress(address, mappedHostId));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // This clears the dictionary passed in by the caller. The caller's map is
                    // emptied too, because it is not a copy.
                    hostIdMap.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
