using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Maps addresses within logical device hosts to their domains.
    /// </summary>
    internal sealed class LogicalDeviceHostMapper : DisposableObject
    {
        #region RealData
        private Dictionary<HostID, HostID> hostMap;
        private DomainsManager domainsManager;
        #endregion

        /// <summary>
        /// Initializes the mapper with its host map and domains manager.
        /// </summary>
        /// <param name="hostMap">The map from source <see cref="HostID"/> to target <see cref="HostID"/></param>
        /// <param name="domainsManager">The domains manager used to look up domains</param>
        public LogicalDeviceHostMapper(Dictionary<HostID, HostID> hostMap, DomainsManager domainsManager)
        {
            this.hostMap = hostMap;
            this.domainsManager = domainsManager;
        }

        #region Methods

        /// <summary>
        /// Keeps every part of the address below the host level and swaps in the target host. For
        /// example, a state address in host A with targetHostId B becomes the same state path under
        /// host B.
        /// </summary>
        private static Address RemapAddress(Address address, HostID targetHostId)
        {
// NOTE: The address points to a State within the Logical Device's host so we have to
// remap that host to here.
            var retVal = new Address(targetHostId);
            return retVal.SuperimposeOn(address);
        }


        /// <summary>
        /// Given a <see cref="LogicalDevice"/> <see cref="Address"/> this method remaps the <see cref="LogicalDevice"/>
        /// <see cref="Address"/> to refer to the mapped <see cref="Host"/> then returns its <see cref="Domain"/>.
        /// </summary>
        /// <param name="address"><see cref="Address"/> within a <see cref="LogicalDevice"/></param>
        /// <param name="isSameHost">Set true if the address already refers to its mapped <see cref="Host"/></param>
        /// <returns><see cref="Domain"/> or null</returns>
        public Domain GetRemappedDomain(Address address, out bool isSameHost)
        {
            isSameHost = false;
            // Addresses whose host is absent from the map yield null with isSameHost false.
            if (!this.hostMap.TryGetValue(address.HostID, out HostID targetHostId))
            {
                return null;
            }
            // A host mapped to itself needs no remapping, so the original address is looked up
            // directly.
            if (targetHostId == address.HostID)
            {
                isSameHost = true;
                return this.domainsManager.GetDomain(address);
            }

            return this.domainsManager.GetDomain(RemapAddress(address, targetHostId));
        }
        #endregion

        #region Overrides of DisposableObject

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Clears the dictionary passed in by the caller, so other holders of that map
                    // see it emptied too.
                    hostMap.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}
