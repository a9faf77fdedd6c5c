/*
 * Reconciles alias links among the domains of a NetTable in two passes.
 * ExtractFileAndPublishAssistant first resolves each aliased domain through the resolver: it links
 * or clears that domain and records every domain the resolver returns. It then clears aliasing on
 * each domain that is still marked as aliased but was not recorded. The recorded set is shared
 * between the passes, so the clearing pass has to run after the first loop has finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    sealed class TextFileContextConditionSet : DisposableObject
    {
        NetTable propStoreEnabledAndwrapperAvailable;

        ComponentResolverConditionSet rootCategoryAndwrapperAvailable;

        /// <summary>
        /// Domains confirmed in the first pass. The clearing pass skips these, and Dispose empties
        /// the set.
        /// </summary>
        HashSet<Domain> syncObjectHandleAndwrapperAvailable = new HashSet<Domain>();

        public TextFileContextConditionSet(NetTable wrapperLength, ComponentResolverConditionSet wrapperAvailable)
        {
            propStoreEnabledAndwrapperAvailable = wrapperLength;
            rootCategoryAndwrapperAvailable = wrapperAvailable;
        }

        static void RegisterSelectionAndPublishAssistant(Domain wrapperLength)
        {

            // Resets the domain to its own address, with both of the other slots set to NoAlias.
            wrapperLength.UpdateAliasingConfiguration(new AliasingConfiguration(wrapperLength.Address, Domain.NoAlias, Domain.NoAlias));
        }

        public void ExtractFileAndPublishAssistant()
        {
            foreach (Domain item in propStoreEnabledAndwrapperAvailable.AllDomains)
            {
                ViewImageAndPublishAssistant(item);
            }
            CloneToolboxAndPublishAssistant();
        }

        void ViewImageAndPublishAssistant(Domain wrapperLength)
        {

            Address aliasing = wrapperLength.Aliasing;
            if (aliasing == Domain.NoAlias)
            {
                return;
            }
            bool flag;
            // The flag chooses between two outcomes. When it is true, this domain's address is
            // written into the found domain's configuration. When it is false, this domain is
            // joined to the found one.
            Domain domain = rootCategoryAndwrapperAvailable.TestMenuAndPublishAssistant(aliasing, out flag);
            if (domain == null)
            {
                // The resolver found no match, so the alias on this domain is dropped.
                RegisterSelectionAndPublishAssistant(wrapperLength);
                return;
            }
            if (flag)
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, wrapperLength.Address, Domain.NoAlias));
            }
            else
            {
                wrapperLength.JoinConditionAndPublishAssistant(domain, true);
            }
            syncObjectHandleAndwrapperAvailable.Add(domain);
        }

        void CloneToolboxAndPublishAssistant()
        {

            // Only domains whose AliasedBy is not NoAlias and that are absent from the confirmed
            // set reach the loop body. For example, if B is marked as aliased but no first-pass
            // lookup returned B, B is reset.
            foreach (Domain item in from wrapperAvailable in propStoreEnabledAndwrapperAvailable.AllDomains
                                    where wrapperAvailable.AliasedBy != Domain.NoAlias
                                    where ViewMemoryAndPublishAssistant(wrapperAvailable)
                                    select wrapperAvailable)
            {
                item.UpdateAliasingConfiguration(new AliasingConfiguration(item.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    syncObjectHandleAndwrapperAvailable.Clear();
                    rootCategoryAndwrapperAvailable = null;
                    propStoreEnabledAndwrapperAvailable = null;
                }
            }
            finally
            {
                // base.Dispose runs in finally, so it still runs if the clearing above throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        bool ViewMemoryAndPublishAssistant(Domain wrapperLength) => !syncObjectHandleAndwrapperAvailable.Contains(wrapperLength);
    }
}
