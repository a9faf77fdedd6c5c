/*
 * Resolves a virtual address to a domain by remapping its host through a supplied host map before
 * asking the domains manager, and tells the caller whether the host was left unchanged.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class DeviceHelperDirectoryManager : DisposableObject
    {
        private Dictionary<HostID, HostID> hostMap;
        private DomainsManager domainsManager;

        public DeviceHelperDirectoryManager(Dictionary<HostID, HostID> hostMap, DomainsManager domainsManager)
        {
            this.hostMap = hostMap;
            this.domainsManager = domainsManager;
        }

        private static Address MapAddress(Address address, HostID hostId)
        {
            return new Address(hostId).SuperimposeOn(address);
        }

        public Domain OpenVectorAndReplaceDomain(Address virtualAddress, out bool isSameHost)
        {
            isSameHost = false;

            HostID mappedHostId;
            // A host missing from the map gives null, with isSameHost false.
            if (!hostMap.TryGetValue(virtualAddress.HostID, out mappedHostId))
            {
                return null;
            }

            if (mappedHostId == virtualAddress.HostID)
            {
                isSameHost = true;

                return domainsManager.GetDomain(virtualAddress);
            }

            // For a different host, new Address(mappedHostId) is superimposed on the original
            // address, and that combined address is looked up.
            var mappedAddress = MapAddress(virtualAddress, mappedHostId);

            return domainsManager.GetDomain(mappedAddress);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The constructor kept the caller's dictionary reference, so this also clears
                    // the caller's map. The try/finally makes base disposal run even if clearing
                    // throws.
                    hostMap.Clear();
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
