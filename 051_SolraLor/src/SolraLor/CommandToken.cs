using SysCollectionsGenericDictionaryHostIdHostId = System.Collections.Generic.Dictionary<PRIRORA.SolraLor.HostID, PRIRORA.SolraLor.HostID>;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides hiding capabilities through internal host-id replacement to necessary query APIs of
    /// <see cref="DomainsManager"/>
    /// </summary>
    /// <remarks>
    /// Operations that use Addresses internally translate existing Host-IDs into hidden HostIDs. All existing APIs use visible
    /// HostIDs and they still work without revealing new set of HostIDs. However, the Domains low-level API is unaware of this
    /// hiding arrangement: some of the API's might then reveal new list of HostIDs if 'HostIDs' of the addresses that are returned
    /// are not translated back to original values. Read-only APIs of <see cref="DomainsManager"/> expose this problem. This token
    /// provides a simple solution: read-only accesses to <see cref="DomainsManager"/> are passed to this wrapper token and it then
    /// performs the 'restoration' of HostIDs before the actual domains are returned to clients.
    /// </remarks>
    sealed class CommandToken : DisposableObject
    {
        /// <summary>
        /// Creates a new instance of <see cref="CommandToken"/>.
        /// </summary>
        /// <param name="hideHostToRevealHostMaps">
        /// Mapping from a HostID that has been currently hidden to the HostID that has been revealed before the hiding operation. The
        /// domain resolution in the <see cref="DomainsManager"/> provided uses the currently hidden HostIDs while translating
        /// addresses. The HostIDs in the returned domains need to be 'restored' before returning.
        /// </param>
        /// <param name="domainsManager">The domains manager to query.</param>
        public CommandToken(SysCollectionsGenericDictionaryHostIdHostId hideHostToRevealHostMaps, DomainsManager domainsManager)
        {
            this.hideHostToRevealHostMaps = hideHostToRevealHostMaps;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Builds an address that has only the host ID set and lays it over the original, so all
        /// other parts of the address stay the same.
        /// </summary>
        static Address ReplaceHostId(Address address, HostID hostId)
        {
            return new Address(hostId).SuperimposeOn(address);
        }

        /// <summary>
        /// Performs a <see cref="DomainsManager.GetDomain"/> followed by HostID restoration before returning the domain.
        /// </summary>
        /// <param name="domAddress">Address that uniquely identifies the concerned domain.</param>
        /// <param name="purePhysicalAddress">
        /// <c>True</c> if the returned domain is found to be a pure physical domain, <c>false</c> otherwise.
        /// </param>
        public Domain GetDomain(Address domAddress, out bool purePhysicalAddress)
        {
            purePhysicalAddress = false;
            HostID visibleHostId;
            // A host ID missing from the map is not a hidden one, so nothing is returned.
            if (!hideHostToRevealHostMaps.TryGetValue(domAddress.HostID, out visibleHostId))
            {
                return null;
            }
            // When the map sends a host ID to itself, the address is already a physical one and is
            // used as given.
            purePhysicalAddress = (visibleHostId == domAddress.HostID);
            return purePhysicalAddress
                ? domainsManager.GetDomain(domAddress)
                : domainsManager.GetDomain(ReplaceHostId(domAddress, visibleHostId));
        }

        #region DisposableObject interface
        /// <inheritdoc/>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // This clears the dictionary the caller passed in, because the token holds
                    // that same object.
                    hideHostToRevealHostMaps.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                // Called in finally so the base class disposes even if the clearing throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
        #endregion

        #region private fields
        SysCollectionsGenericDictionaryHostIdHostId hideHostToRevealHostMaps;
        DomainsManager domainsManager;
        #endregion
    }
}
