/*
 * Looks up domains through a host-ID translation table. An address whose host ID is in the map is
 * rewritten to the mapped host and then fetched from the domains manager. Disposing clears the
 * map, so later lookups find no entry and return null.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class DeploymentCollection : DisposableObject
    {
        private Dictionary<PRIRORA.SolraLor.HostID,       PRIRORA.SolraLor.HostID> hostIdMap;
        private DomainsManager domainsManager;

        public DeploymentCollection(Dictionary<PRIRORA.SolraLor.HostID, PRIRORA.SolraLor.HostID> hostIdMap, DomainsManager domainsManager)
        {
            this.hostIdMap = hostIdMap;
            this.domainsManager   = domainsManager;
        }

        private static Address MapAddress(Address address, PRIRORA.SolraLor.HostID mappedHostId)
        {
            return  new PRIRORA.SolraLor.Address(mappedHostId).SuperimposeOn(address);
        }

        public Domain DisposeQueue(PRIRORA.SolraLor.Address address, out bool isIdentity)
        {
            isIdentity = false;
            // A host ID missing from the map yields null with isIdentity false, not an exception.
            if (!hostIdMap.TryGetValue(address.HostID, out var mappedHostId))
                return null;

            // A host that maps to itself is looked up unchanged, and isIdentity tells the caller
            // that no translation took place.
            if (mappedHostId == address.HostID)
            {
                isIdentity = true;
                return      domainsManager.GetDomain(address);
            }

            return      domainsManager.GetDomain(MapAddress(address, mappedHostId));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The dictionary is the caller's own instance, stored without copying, so
                    // clearing it here empties it for the caller too.
                    hostIdMap.Clear();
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
