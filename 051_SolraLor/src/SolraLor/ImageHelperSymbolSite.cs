/*
 * Maps an address onto the current domains by replacing its host ID through a translation table
 * and then looking the domain up in the domains manager. The table and the manager are supplied at
 * construction and released on disposal, so after disposal every lookup returns null.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    ///   Provides a utility for resolving device host based domains against the current device domains.
    ///   Aliased domains will be resolved to their current device host domains;
    /// other device host domains will remain unchanged.
    /// </summary>
    internal sealed class ImageHelperSymbolSite
        : DisposableObject
    {
        private Dictionary<HostID, HostID> hostIdTranslations;
        private DomainsManager domainsManager;

        public ImageHelperSymbolSite(
            Dictionary<HostID, HostID> translations,
            DomainsManager manager)
        {
            hostIdTranslations = translations;
            domainsManager = manager;
        }

        private static Address TranslateAddress(Address address, HostID hostId)
        {
            return new Address(hostId)
                .SuperimposeOn(address);
        }

        public Domain NavigateAssemblyAndSaveStream(Address address, out bool isUnchanged)
        {
            isUnchanged = false;
            HostID translatedHostId;
            // A host with no entry in the table yields null, and isUnchanged stays false.
            if (!hostIdTranslations.TryGetValue(address.HostID, out translatedHostId))
            {
                return null;
            }

            // An entry that maps a host to itself counts as unchanged, and the original address is
            // looked up as it is.
            if (translatedHostId == address.HostID)
            {
                isUnchanged = true;
                return domainsManager.GetDomain(address);
            }

            return domainsManager.GetDomain(
                TranslateAddress(address, translatedHostId));
        }

        /// <summary>
        /// The table is emptied and the manager dropped only when managed resources are disposed,
        /// but the base disposal runs in every case.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    hostIdTranslations.Clear();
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
