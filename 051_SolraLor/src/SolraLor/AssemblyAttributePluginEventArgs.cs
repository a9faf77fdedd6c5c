/*
 * Reconciles domain aliasing across a NetTable. SelectPane passes each domain's alias to the
 * source's AddPage, which yields a domain with an isExistingDomain flag, or null. The aliasing
 * domain then either has its own alias cleared, is recorded in the returned domain's
 * configuration, or hands that domain to IncreaseGroupAndDeleteImage. Every returned domain is
 * remembered in aliasTargets. A second pass resets any domain whose AliasedBy is set but which was
 * not remembered.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using System;
    using System.Linq;

    internal sealed class AssemblyAttributePluginEventArgs : PRIRORA.UtilsLib.DisposableObject
    {
        private NetTable netTable;
        private AssemblyManagerPluginEventArgs aliasSource;
        /// <summary>
        /// Filled only by ResolveAlias and emptied only by Dispose, so a second SelectPane call
        /// still spares targets that were collected by the first.
        /// </summary>
        private System.Collections.Generic.HashSet<Domain> aliasTargets = new System.Collections.Generic.HashSet<Domain>();

        public AssemblyAttributePluginEventArgs(NetTable netTable, AssemblyManagerPluginEventArgs aliasSource)
        {
            this.netTable = netTable;
            this.aliasSource = aliasSource;
        }

        private static void ClearAliasing(Domain domain)
        {
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        public void SelectPane()
        {
            // Every domain must be resolved before the clearing pass, because that pass spares
            // only the domains collected here. Running it earlier would reset targets that later
            // domains resolve to.
            foreach (var domain in this.netTable.AllDomains)
            {
                this.ResolveAlias(domain);
            }

            this.ClearUnresolvedAliases();
        }

        private void ResolveAlias(Domain domain)
        {
            var alias = domain.Aliasing;
            if (alias == Domain.NoAlias)
            {
                return;
            }

            var result = this.aliasSource.AddPage(alias, out var isExistingDomain);
            // When AddPage returns nothing, the domain's own alias is dropped. Its configuration
            // is reset to its address with both other entries set to NoAlias.
            if (result == null)
            {
                ClearAliasing(domain);
                return;
            }

            // An existing domain has its configuration rebuilt with the aliasing domain's address
            // in the second position. Otherwise the aliasing domain is given the returned domain
            // through IncreaseGroupAndDeleteImage with true.
            if (isExistingDomain)
            {
                result.UpdateAliasingConfiguration(new AliasingConfiguration(result.Address, domain.Address, Domain.NoAlias));
            }
            else
            {
                domain.IncreaseGroupAndDeleteImage(result, true);
            }

            this.aliasTargets.Add(result);
        }

        private void ClearUnresolvedAliases()
        {
            foreach (var aliasedBy in this.netTable.AllDomains
                                              .Where(d => d.AliasedBy != Domain.NoAlias)
                                              .Where(this.IsNotAliasTarget))
            {
                aliasedBy.UpdateAliasingConfiguration(new AliasingConfiguration(aliasedBy.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // base.Dispose runs in finally, so it still happens if clearing throws. Afterwards
            // netTable is null, so SelectPane cannot be called again.
            try
            {
                if (canDisposeManagedResources)
                {
                    this.aliasTargets.Clear();
                    this.aliasSource = null;
                    this.netTable = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsNotAliasTarget(Domain domain)
        {
            return !this.aliasTargets.Contains(domain);
        }
    }
}
