namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Restores aliasing between domains in the net table, checking each stored alias against the
    /// domains that currently exist. Domains picked as alias targets are tracked so the final pass
    /// leaves them alone.
    /// </summary>
    internal sealed class ResourceConverterActivityQueue : DisposableObject
    {
        private NetTable pathAndfirstUserData;
        private MemoryStackActivityQueue parentIdAndfirstUserData;
        private HashSet<Domain> messageListAndfirstUserData = new HashSet<Domain>();

        public ResourceConverterActivityQueue(NetTable queryHeader, MemoryStackActivityQueue currentKeywords)
        {
            this.pathAndfirstUserData = queryHeader;
            this.parentIdAndfirstUserData = currentKeywords;
        }

        private static void ResolveAspectAndFindStore(Domain queryHeader)
        {
            // Drops both alias links, leaving the domain on its own address only.
            queryHeader.UpdateAliasingConfiguration(new AliasingConfiguration(queryHeader.Address, Domain.NoAlias, Domain.NoAlias));
        }

        /// <summary>
        /// Order matters: every domain is resolved first, and only then are leftover aliased-by
        /// links cleared; reversing it would wipe links that resolution is about to set.
        /// </summary>
        public void InsertActivatorAndFindStore()
        {
            foreach (Domain domain in this.pathAndfirstUserData.AllDomains)
            {
                this.FreeAndFindStore(domain);
            }

            this.UncheckXmlFileAndFindStore();
        }

        private void FreeAndFindStore(Domain queryHeader)
        {
            // A domain with no stored alias target is a chain start and needs no work.
            Address byAliasingAddress = queryHeader.Aliasing;
            if (byAliasingAddress == Domain.NoAlias)
            {
                // Good, we've found our starting point to text construct the chain
                return;
            }

            bool indexingState;

            // Do we already have a domain on this address?
            Domain currentDomainWithWantedAddress = parentIdAndfirstUserData.ClearMenuAndFindStore(byAliasingAddress, out indexingState);
            // If we've received a wrong configuration (eg. the aliasing address does not exist), just fall back to this unaliased domain
            if (currentDomainWithWantedAddress == null)
            {
                // An alias pointing at an address with no domain is treated as unaliased.
                ResolveAspectAndFindStore(queryHeader);
                return;
            }

            // if we've found a matching current domain for the address, assert that it is still unaliased and update the aliasing config if needed.
            if (indexingState)
            {
                // The current domain is marked as aliased by this one, with no alias target of its
                // own.
                currentDomainWithWantedAddress.UpdateAliasingConfiguration(new AliasingConfiguration(currentDomainWithWantedAddress.Address, queryHeader.Address, Domain.NoAlias));
            }
            else // if we have two distinct domains, aliasing them together without changes to the aliasing addresses
            {
                // Two distinct domains are linked directly, leaving their alias addresses
                // unchanged.
                queryHeader.UpdateToolboxAndFindStore(currentDomainWithWantedAddress, true);
                // We don't need to assert the alias config of the not current domain here,
                // since we can be assure that it was once resolved in a block before
            }
            // Record the target so the cleanup pass keeps its aliased-by link; adding the same
            // domain twice is harmless in a set.
            this.messageListAndfirstUserData.Add(currentDomainWithWantedAddress);
        }

        private void UncheckXmlFileAndFindStore()
        {
            // Any domain still claiming to be aliased by another but never reached as a target is
            // reset to unaliased.
            foreach (Domain domain in this.pathAndfirstUserData.AllDomains.Where(target => target.AliasedBy != Domain.NoAlias).Where(ChangeConnectionAndFindStore))
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only managed disposal releases the set and references; the base dispose always
                // runs through finally.
                if (canDisposeManagedResources)
                {
                    this.messageListAndfirstUserData.Clear();
                    this.parentIdAndfirstUserData = null;
                    this.pathAndfirstUserData = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool ChangeConnectionAndFindStore(Domain queryHeader)
        {
            bool flag = this.messageListAndfirstUserData.Contains(queryHeader);
            return !flag;
        }
    }
}
