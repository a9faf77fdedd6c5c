/*
 * Settles domain aliasing across a NetTable. SaveSolution asks the resolver about each domain's
 * alias, then either links or merges the domain it gets back and records it as resolved.
 * Afterwards it resets the aliasing of each domain still marked as aliased by another but never
 * resolved to. The record in resolvedDomains lasts until disposal, so later calls also count
 * domains resolved earlier.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor
{
    sealed class EditorConverterPaneEditor : DisposableObject
    {
        NetTable netTable;
        PartitionInfoPaneEditor resolver;
        HashSet<Domain> resolvedDomains = new HashSet<Domain>();

        public EditorConverterPaneEditor(NetTable table, PartitionInfoPaneEditor partitionInfo)
        {
            netTable = table;
            resolver = partitionInfo;
        }
        static void ClearAliasing(Domain domain)
        {
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        public void SaveSolution()
        {
            foreach (var domain in netTable.AllDomains)
            {
                ResolveAliasing(domain);
            }
            // Runs only after the loop, because a domain counts as resolved only once some other
            // domain's alias has led to it.
            ClearUnresolvedAliases();
        }

        void ResolveAliasing(Domain domain)
        {
            var alias = domain.Aliasing;
            if (alias == Domain.NoAlias)
            {
                return;
            }

            bool linkBack;
            // linkBack picks the branch below: true writes this domain's address into the target's
            // configuration, and false hands the target to CloseMethodAndSplitFunction.
            var aliased = resolver.DisposeImage(alias, out linkBack);
            if (aliased == null)
            {
                // When the resolver returns null, this domain's configuration is reset to its own
                // address with NoAlias in both alias slots.
                ClearAliasing(domain);
                return;
            }
            if (linkBack)
            {
                aliased.UpdateAliasingConfiguration(new AliasingConfiguration(aliased.Address, domain.Address, Domain.NoAlias));
            }
            else
            {
                domain.CloseMethodAndSplitFunction(aliased, true);
            }

            resolvedDomains.Add(aliased);
        }

        void ClearUnresolvedAliases()
        {
            // Where(IsUnresolved) tests membership in resolvedDomains, which relies on Domain's
            // own equality.
            var items = netTable.AllDomains.Where(d => d.AliasedBy != Domain.NoAlias).Where(IsUnresolved);

            foreach (var domain in items)
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    resolvedDomains.Clear();
                    resolver = null;
                    netTable = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        bool IsUnresolved(Domain domain)
        {
            return !resolvedDomains.Contains(domain);
        }
    }
}
