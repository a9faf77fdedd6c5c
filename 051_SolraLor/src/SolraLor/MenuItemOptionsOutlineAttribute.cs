/*
 * Repairs alias links across a NetTable's domains in two passes, both run by
 * NavigateActivityAndReplacePage. First, each domain with an Aliasing value is resolved through
 * the ServerProviderOutlineAttribute lookup, and every domain that lookup returns is recorded.
 * Then domains still marked AliasedBy but never recorded get their alias settings cleared. The
 * recording set links the passes, so the second must follow the first, and Dispose empties the set
 * and drops both references.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal sealed class MenuItemOptionsOutlineAttribute :
        DisposableObject
    {
        private NetTable nextManagerAnduserDataMap;
        private ServerProviderOutlineAttribute rootNameAnduserDataMap;
        /// <summary>
        /// This set is not cleared between calls, so domains recorded by an earlier navigation also
        /// stay exempt from the second pass. Membership follows Domain's own equality.
        /// </summary>
        private readonly HashSet<Domain> managerEnabledAnduserDataMap = new HashSet<Domain>();

        public MenuItemOptionsOutlineAttribute(
            NetTable lockCache,
            ServerProviderOutlineAttribute lastLog)
        {
            nextManagerAnduserDataMap = lockCache;
            rootNameAnduserDataMap = lastLog;
        }

        private static void CleanControlAndReplacePage(Domain lockCache)
            => lockCache.UpdateAliasingConfiguration(new AliasingConfiguration(lockCache.Address, Domain.NoAlias, Domain.NoAlias));

        public void NavigateActivityAndReplacePage()
        {
            foreach (var localDomain in nextManagerAnduserDataMap.AllDomains)
            {
                UpdateBookmarkAndReplacePage(localDomain);
            }

            ListPaneAndReplacePage();
        }

        private void UpdateBookmarkAndReplacePage(Domain lockCache)
        {
            var virtualParentAlias = lockCache.Aliasing;

            if (virtualParentAlias == Domain.NoAlias)
            {
                return;
            }

            // The out flag chooses how the link is rebuilt. A null result means no target was
            // found, so this domain's own alias settings are reset instead.
            var domain = rootNameAnduserDataMap.FindToolboxAndReplacePage(virtualParentAlias, out bool flag);
            if (domain == null)
            {
                CleanControlAndReplacePage(lockCache);

                return;
            }

            if (flag)
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, lockCache.Address, Domain.NoAlias));
            }
            else
            {
                lockCache.BuildIconAndReplacePage(domain, true);
            }

            // A domain is recorded only after a successful lookup, and that record is what keeps
            // it out of ListPaneAndReplacePage's reset.
            managerEnabledAnduserDataMap.Add(domain);
        }

        private void ListPaneAndReplacePage()
        {
            // For example, if A's lookup returned B, then B is skipped here, while a domain C with
            // an AliasedBy value that no lookup returned is reset.
            foreach (var domain in nextManagerAnduserDataMap.AllDomains
                .Where(x => x.AliasedBy != Domain.NoAlias)
                .Where(SearchClientAndReplacePage))
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The finally block still runs the base disposal if clearing throws.
            try
            {
                if (canDisposeManagedResources)
                {
                    managerEnabledAnduserDataMap.Clear();
                    rootNameAnduserDataMap = null;
                    nextManagerAnduserDataMap = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool SearchClientAndReplacePage(Domain lockCache)
            => !managerEnabledAnduserDataMap.Contains(lockCache);
    }
}
