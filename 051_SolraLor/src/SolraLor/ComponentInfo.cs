using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Reconciles alias links between domains after a load. Aliases are resolved first, then any
    /// leftover one-sided links are cleared.
    /// </summary>
    internal sealed class ComponentInfo : DisposableObject
    {
        private PartitionStream messageCount;

        private NetTable lockCache;

        /// <summary>
        /// Holds the alias targets matched in this pass. Any domain in this set keeps its
        /// aliased-by link during cleanup.
        /// </summary>
        private HashSet<Domain> variableHandle = new HashSet<Domain>();

        public ComponentInfo(NetTable currentKeywords, PartitionStream activeUserData)
        {
            lockCache = currentKeywords;
            messageCount = activeUserData;
        }
        /// <summary>
        /// Resets a domain to have no alias in either direction while keeping its own address.
        /// </summary>
        private static void AddDeployment(Domain currentKeywords)
            => currentKeywords.UpdateAliasingConfiguration(new AliasingConfiguration(currentKeywords.Address, Domain.NoAlias, Domain.NoAlias));

        /// <summary>
        /// The order of these two steps matters. Every domain must be resolved and recorded before
        /// cleanup runs, or valid aliased-by links would be cleared.
        /// </summary>
        public void ClonePartition()
        {
            foreach (Domain s in lockCache.AllDomains)
                LoadConfig(s);
            CloneGroup();
        }
        /// <summary>
        /// Domains with no alias are skipped. If the alias address finds no domain, the stale alias
        /// is removed.
        /// </summary>
        private void LoadConfig(Domain currentKeywords)
        {
            Address address = currentKeywords.Aliasing;
            if (address == Domain.NoAlias)
                return;
            Domain domain = messageCount.HideCondition(address, out Boolean flag);
            if (domain == null)
            {
                AddDeployment(currentKeywords);
                return;
            }
            // When the flag is set, the target records this domain as its aliaser. Otherwise,
            // HideEmulator is called with the target.
            if (flag)
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, currentKeywords.Address, Domain.NoAlias));
            else
                currentKeywords.HideEmulator(domain, true);
            // Records the target so that cleanup keeps its link. The set ignores a duplicate
            // target.
            variableHandle.Add(domain);
        }
        /// <summary>
        /// Clears aliasing on every domain that is still marked aliased-by but was never matched as
        /// a target in this pass.
        /// </summary>
        private void CloneGroup()
        {
            foreach (Domain s in lockCache.AllDomains.Where(ReplaceMemory).Where(QuoteActivity))
                s.UpdateAliasingConfiguration(new AliasingConfiguration(s.Address, Domain.NoAlias, Domain.NoAlias));
        }
        /// <summary>
        /// Drops the references only when disposing managed resources. The base dispose runs even
        /// if clearing throws.
        /// </summary>
        protected override void Dispose(Boolean canDisposeManagedResources)
        {
            try
            { 
                if (canDisposeManagedResources)
                {
                    variableHandle.Clear();
                    messageCount = null;
                    lockCache = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
        private static Boolean ReplaceMemory(Domain currentKeywords)
            => currentKeywords.AliasedBy != Domain.NoAlias;

        private Boolean QuoteActivity(Domain currentKeywords)
            => !variableHandle.Contains(currentKeywords);
    }
}
