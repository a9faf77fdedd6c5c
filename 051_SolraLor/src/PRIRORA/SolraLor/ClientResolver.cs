/*
 * Checks each domain's alias against a lookup, then clears any alias state that the pass did not
 * confirm. ResolveAliases empties the visited set and lets VisitDomain drop or repair each
 * domain's link and record the returned target. Only then does it call ResolveInconsistencies,
 * which resets aliased domains that were never recorded.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Clears alias links that cannot be resolved or were never confirmed during a pass. The set
    /// of domains reached is cleared at the start of each pass, so an instance may be reused.
    /// </summary>
    internal sealed class ClientResolver : DisposableObject {
        private HashSet<Domain> visitedDomains = new HashSet<Domain>();
        private Logicals.HostIdRemappingLookup aliasProvider;
        private NetTable netTable;

        public ClientResolver(NetTable netTable, Logicals.HostIdRemappingLookup aliasProvider) {
            this.netTable = netTable;
            this.aliasProvider = aliasProvider;
        }

        private static void VisitUnalias(Domain domain) {
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        public void ResolveAliases() {
            this.visitedDomains.Clear();
            foreach (Domain domain in this.netTable.AllDomains) {
                VisitDomain(domain);
            }

            // Runs after the whole loop because a target recorded by a later domain would
            // otherwise be reset too early.
            ResolveInconsistencies();
        }

        private void VisitDomain(Domain domain) {
            Address aliasing = domain.Aliasing;

            if (aliasing == Domain.NoAlias) {
                return;
            }

            bool wasATrueAlias;
            Domain aliasedDomain = this.aliasProvider.GetDomain(aliasing, out wasATrueAlias);

            // A null result drops this domain's link; both non-null cases record the target as
            // visited.
            if (aliasedDomain == null) {
                VisitUnalias(domain);
            }
            else {
                if (wasATrueAlias) {
                    // On a true alias the target keeps its own address and takes this domain's
                    // address as its second value; otherwise this domain is pointed at the target
                    // instead.
                    aliasedDomain.UpdateAliasingConfiguration(new AliasingConfiguration(aliasedDomain.Address, domain.Address, Domain.NoAlias));
                }
                else {
                    domain.AliasTo(aliasedDomain, true);
                }

                this.visitedDomains.Add(aliasedDomain);
            }
        }

        private void ResolveInconsistencies() {
            IEnumerable<Domain> aliasDomains = this.netTable.AllDomains.Where(d => d.AliasedBy != Domain.NoAlias);
            // Example: a domain whose AliasedBy is set but that no lookup in this pass returned is
            // reset to its own address with no alias.
            foreach (Domain strayAlias in GetUnvisitedDomains(aliasDomains)) {
                strayAlias.UpdateAliasingConfiguration(new AliasingConfiguration(strayAlias.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool fromDispose) {
            try {
                if (fromDispose) {
                    this.visitedDomains.Clear();
                    this.aliasProvider = null;
                    this.netTable = null;
                }
            }
            finally {
                // In finally so the base cleanup runs even if clearing throws; afterwards the
                // table and lookup are null, so the instance cannot run another pass.
                base.Dispose(fromDispose);
            }
        }

        private IEnumerable<Domain> GetUnvisitedDomains(IEnumerable<Domain> domains) {
            foreach (Domain domain in domains) {
                if (!this.visitedDomains.Contains(domain)) {
                    yield return domain;
                }
            }
        }
    }
}
