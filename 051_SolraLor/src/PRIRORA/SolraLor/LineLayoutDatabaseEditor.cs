/*
 * Walks every domain of a network table, resolves each alias address through a lookup table, and
 * then resets alias links left without a resolved partner. The public entry point runs both passes
 * in a fixed order because the second pass depends on the set of domains collected by the first.
 * Dispose releases the set and both table references, so the object cannot be used again
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor
{
    internal sealed class LineLayoutDatabaseEditor : DisposableObject
    {
        public LineLayoutDatabaseEditor(NetTable netTable, ConditionDesignerDatabaseEditor dialogTable)
        {
            this.netTable = netTable;
            this.dialogTable = dialogTable;
        }
        /// <summary>
        /// Calling this after Dispose dereferences the nulled netTable and throws.
        /// </summary>
        public void UnregisterSymbolAndExtractControl()
        {
            foreach (Domains.Domain domain in this.netTable.AllDomains)
                this.ResolveAliasing(domain);
            // Must run after the loop: only then does resolvedDomains hold every domain that some
            // alias reached.
            this.ClearUnresolvedAliasedBy();
        }
        /// <summary>
        /// Keeps the domain's own address and sets both alias slots to NoAlias.
        /// </summary>
        private static void ClearAliasing(Domains.Domain domain) => domain.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(domain.Address, Domains.Domain.NoAlias, Domains.Domain.NoAlias));
        private void ResolveAliasing(Domains.Domain domain)
        {
            Address aliasing = domain.Aliasing;
            if (aliasing == Domains.Domain.NoAlias)
                return;
            // When the lookup finds nothing the alias is dropped; otherwise flag picks between
            // rewriting the found domain's configuration and passing it to the source domain.
            Domains.Domain domain1 = this.dialogTable.FormatEditorAndExtractControl(aliasing, out bool flag);
            if (domain1 == null)
            {
                LineLayoutDatabaseEditor.ClearAliasing(domain);
            }
            else
            {
                if (flag)
                    domain1.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(domain1.Address, domain.Address, Domains.Domain.NoAlias));
                else
                    domain.ViewOptionsAndExtractControl(domain1, true);
                // Recorded in both branches, so the cleanup pass keeps its links; the HashSet
                // holds a target reached by several aliases once.
                this.resolvedDomains.Add(domain1);
            }
        }
        /// <summary>
        /// A domain whose AliasedBy is set but that no lookup returned is reset to its own address
        /// with no aliases. Example: A aliases X, X resolves to B, so B stays; C has AliasedBy set
        /// but was never returned, so C is reset.
        /// </summary>
        private void ClearUnresolvedAliasedBy()
        {
            foreach (Domains.Domain domains in ((IEnumerable<Domains.Domain>)this.netTable.AllDomains)
            .Where<Domains.Domain>(domain => domain.AliasedBy != Domains.Domain.NoAlias)
            .Where<Domains.Domain>(new Func<Domains.Domain, bool>(this.IsUnresolved)))
                domains.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(domains.Address, Domains.Domain.NoAlias, Domains.Domain.NoAlias));
        }
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // On the finalizer path the managed state is left alone, but the finally still
                // reaches the base class.
                if (!canDisposeManagedResources)
                    return;
                this.resolvedDomains.Clear();
                this.dialogTable = (ConditionDesignerDatabaseEditor)null;
                this.netTable = (NetTable)null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
        private bool IsUnresolved(Domains.Domain domain) => !this.resolvedDomains.Contains(domain);
        /// <summary>
        /// Source of the domains scanned by both passes.
        /// </summary>
        private NetTable netTable;
        /// <summary>
        /// Resolves alias addresses to domains.
        /// </summary>
        private ConditionDesignerDatabaseEditor dialogTable;
        /// <summary>
        /// Filled by ResolveAliasing and read by IsUnresolved.
        /// </summary>
        private HashSet<Domains.Domain> resolvedDomains = new HashSet<Domains.Domain>();
    }
}
