using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// Helper class to look up domains through a map of updated host IDs
    /// </summary>
    internal sealed class HostIdRemappingLookup : DisposableObject
    {
        Dictionary<HostID, HostID> _hostIdMap;
        DomainsManager _domainsManager;

        public HostIdRemappingLookup(Dictionary<HostID, HostID> hostIdMap, DomainsManager domainsManager)
        {
            _hostIdMap = hostIdMap;
            _domainsManager = domainsManager;
        }

        static Address Remap(Address address, HostID hostId)
        {
            // Only the host ID of the address is replaced; the rest of the address is kept.
            return new Address(hostId).SuperimposeOn(address);
        }

        /// <summary>
        /// Host IDs absent from the map return null with isUnchanged false. A host ID mapped to
        /// itself is looked up as given with isUnchanged true. Otherwise the address is looked up
        /// under the new host ID with isUnchanged false.
        /// </summary>
        public Domain GetDomain(Address address, out bool isUnchanged)
        {
            // Initial value returned from lookup operation is invalid
            isUnchanged = false;

            // This value will be the updated Host ID if address.HostID refers to a cached host
            // which has been updated. If not, the host ID will be unchanged.
            if (!_hostIdMap.TryGetValue(address.HostID, out var correlationId))
            {
                return null;
            }

            if (correlationId == address.HostID)
            {
                isUnchanged = true;
                return _domainsManager.GetDomain(address);
            }

            return _domainsManager.GetDomain(Remap(address, correlationId));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Clears the caller's map, since the lookup holds the dictionary passed to it
                    // rather than a copy.
                    _hostIdMap.Clear();
                    _domainsManager = null;
                }
            }
            finally { base.Dispose(canDisposeManagedResources); }
        }
    }
}
