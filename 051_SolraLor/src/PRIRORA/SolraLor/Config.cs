using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Options;
using PRIRORA.UtilsLib.Debugging;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Configuration class - provides data on aliased domains configuration.
    /// </summary>
    internal sealed class Config : DisposableObject
    {
        /// <summary>
        /// Network to check
        /// </summary>
        private NetTable network;

        /// <summary>
        /// DataTable with cached Domains Data
        /// </summary>
        private ContextStack domainsData;

        /// <summary>
        /// Stores Aliased Domains that are fixed in the current iteration.
        /// Used only in the FixAliasedDomains method.
        /// </summary>
        private HashSet<Domain> aliasedDomainsFixed = new HashSet<Domain>();

        /// <summary>
        /// Returns new configuration object.
        /// </summary>
        /// <param name="toCheck">Network to check.</param>
        /// <param name="domainsData">DataTable with cached Domains Data</param>
        public Config(NetTable toCheck, ContextStack domainsData)
        {
            this.network = toCheck;
            this.domainsData = domainsData;
        }

        /// <summary>
        /// Fixes unaliased domain.
        /// </summary>
        /// <param name="domain">unaliased domain to fix.</param>
        private static void FixUnaliasedDomain(Domain domain)
        {
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        /// <summary>
        /// Fixes domains aliased by!
        /// </summary>
        public void FixAliasedDomains()
        {
            //Loop over all domains in network.
            foreach (Domain domain in network.AllDomains)
            {
                FixDomainAliasedBy(domain);
            }

            // Runs only after every domain has gone through FixDomainAliasedBy, because it relies
            // on aliasedDomainsFixed being complete; calling it earlier would reset domains that
            // are fixed later in the loop.
            FixRemainingAliasedBy();
        }

        /// <summary>
        /// Fixes <code>domain</code> aliasedBy.
        /// On success - adds domain to aliasedDomainsFixed.
        /// </summary>
        private void FixDomainAliasedBy(Domain domain)
        {
            if (domain.Aliasing == Domain.NoAlias)
            {
                return;
            }

            bool wasCreated;
            // wasCreated tells whether the aliased domain was newly loaded, which decides between
            // writing its configuration and refreshing the existing link.
            Domain aliasedDomain = domainsData.LoadActivity(domain.Aliasing, out wasCreated);
            // A missing alias target leaves the domain pointing nowhere, so its aliasing is
            // cleared instead.
            if (aliasedDomain == null)
            {
                FixUnaliasedDomain(domain);
                return;
            }

            if (wasCreated)
            {
                // A newly created target has no back link yet, so it is set to be aliased by this
                // domain and to alias nothing itself.
                aliasedDomain.UpdateAliasingConfiguration(new AliasingConfiguration(aliasedDomain.Address,
                    domain.Address, Domain.NoAlias));
            }
            else
            {
                // The target already exists, so the forced refresh updates the link from this
                // side.
                domain.FindDockingPane(aliasedDomain, true); //Force update!
            }
            // Recording the target keeps FixRemainingAliasedBy from resetting it.
            aliasedDomainsFixed.Add(aliasedDomain);
        }

        /// <summary>
        /// Last part. There might be cases where aliasedBy is still set on domains
        /// that were not fixed on the previous iteration. Those domains are reset.
        /// </summary>
        private void FixRemainingAliasedBy()
        {
            // Only domains still marked as aliased that no domain fixed in this pass are selected;
            // domains already without an alias are left alone.
            foreach (Domain domain in network.AllDomains.Where(d => d.AliasedBy != Domain.NoAlias &&
                ResolveAnyAliasing(d)))
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        /// <summary>
        /// Checks whether <code>domain</code> was not fixed in the current iteration.
        /// </summary>
        private bool ResolveAnyAliasing(Domain domain)
        {
            // Membership is by the set's default equality for Domain, so a domain counts as fixed
            // only if the same element was added during this pass.
            return !aliasedDomainsFixed.Contains(domain);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing the set keeps a disposed instance from carrying fixed domains into
                    // any later check.
                    aliasedDomainsFixed.Clear();
                    domainsData = null;
                    network = null;
                }
            }
            finally
            {
                // Runs in finally so base disposal happens even if clearing throws.
                base.Dispose(disposing);
            }
        }
    }
}
