/*
 * Reconciles the aliasing settings of every domain in a net table. A first pass resolves each
 * aliased domain's target through the OutlineConverter. Depending on the result, it clears the
 * source's aliasing, configures a newly created target, or hands an existing target to the
 * source's DisposeMenu, and it records each resolved target. A second pass then resets any domain
 * that is still marked as aliased by something but was not recorded.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.UtilsLib;

    internal sealed class NodeSerializer : DisposableObject
    {
        private PRIRORA.SolraLor.NetTable generatorList;

        private OutlineConverter rootSyncObject;

        /// <summary>
        /// Collects the targets resolved in the first pass and is compared with the set's default
        /// comparer for Domain. Adding a duplicate has no effect.
        /// </summary>
        private System.Collections.Generic.HashSet<PRIRORA.SolraLor.Domains.Domain> parentName
            = new System.Collections.Generic.HashSet<PRIRORA.SolraLor.Domains.Domain>();

        public NodeSerializer(PRIRORA.SolraLor.NetTable captionList, OutlineConverter firstQuery)
        {
            generatorList = captionList;
            rootSyncObject = firstQuery;
        }

        /// <summary>
        /// Resets the given domain to its own address with both alias slots set to NoAlias.
        /// </summary>
        private static void RegisterBookmark(PRIRORA.SolraLor.Domains.Domain captionList)
        {
            captionList.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(captionList.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias, PRIRORA.SolraLor.Domains.Domain.NoAlias));
        }

        /// <summary>
        /// The order matters: DeployStub filters on the set that ConnectActivity fills, so running
        /// it first would reset every aliased-by domain. Disposal nulls the table, so this must run
        /// before Dispose.
        /// </summary>
        public void ReplaceControl()
        {
            foreach (PRIRORA.SolraLor.Domains.Domain domain in generatorList.AllDomains)
            {
                ConnectActivity(domain);
            }

            DeployStub();
        }

        /// <summary>
        /// Domains without an alias are skipped.
        /// </summary>
        private void ConnectActivity(PRIRORA.SolraLor.Domains.Domain captionList)
        {
            PRIRORA.SolraLor.Address alias = captionList.Aliasing;
            if (alias == PRIRORA.SolraLor.Domains.Domain.NoAlias)
                return;
            bool created;
            // A null result means the alias could not be resolved, and the source loses its
            // aliasing. Otherwise, created reports whether the target was newly made.
            PRIRORA.SolraLor.Domains.Domain target = rootSyncObject.ReplaceTextFile(alias, out created);
            if (target == null)
            {
                RegisterBookmark(captionList);
            }
            else
            {
                if (created)
                {
                    // A newly created target gets its own address, the source's address and
                    // NoAlias as its configuration.
                    target.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(target.Address, captionList.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias));
                }
                else
                {
                    captionList.DisposeMenu(target, true);
                }

                // Recorded in both branches so the second pass leaves this target alone.
                parentName.Add(target);
            }
        }

        private void DeployStub()
        {
            // The filter is lazy, so IncreaseDevice reads the set fully built by the first pass.
            foreach
            (
                PRIRORA.SolraLor.Domains.Domain domain in
                    generatorList.AllDomains
                        .Where(captionList => captionList.AliasedBy != PRIRORA.SolraLor.Domains.Domain.NoAlias)
                        .Where(IncreaseDevice)
            )
            {
                domain.UpdateAliasingConfiguration(new PRIRORA.SolraLor.Domains.AliasingConfiguration(domain.Address, PRIRORA.SolraLor.Domains.Domain.NoAlias, PRIRORA.SolraLor.Domains.Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The base disposal sits in finally, so it runs even if clearing throws.
            try
            {
                if (canDisposeManagedResources)
                {
                    parentName.Clear();
                    rootSyncObject = null;
                    generatorList = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// True only for domains not recorded as targets in the first pass.
        /// </summary>
        private bool IncreaseDevice(PRIRORA.SolraLor.Domains.Domain captionList)
        {
            return !parentName.Contains(captionList);
        }
    }
}
