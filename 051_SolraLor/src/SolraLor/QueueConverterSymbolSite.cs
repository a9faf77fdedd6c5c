/*
 * Reconciles alias links between the domains of a NetTable, using an ImageHelperSymbolSite to
 * resolve each domain's Aliasing value to a target domain. CheckDiskAndSaveStream first visits
 * every domain: it clears links it cannot resolve and records each resolved target in a set. It
 * then resets any domain that is still aliased by another but was never recorded. The set has to
 * be filled before that second pass, which is why the public method runs the two steps in that
 * order. Dispose empties the set and drops both references.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.UtilsLib;

    internal sealed class QueueConverterSymbolSite : DisposableObject
    {
        /// <summary>
        /// Source of AllDomains for both passes.
        /// </summary>
        NetTable filterHandleAndoptionsCache;
        /// <summary>
        /// Resolves an Aliasing value to a target domain and reports through isBeginning which kind
        /// of link to build.
        /// </summary>
        ImageHelperSymbolSite valuesInstanceAndoptionsCache;
        /// <summary>
        /// Targets reached during the first pass. The second pass leaves these alone. Being a set,
        /// a target reached from several domains is stored once.
        /// </summary>
        HashSet<Domain> firstValuesAndoptionsCache = new HashSet<Domain>();

        public QueueConverterSymbolSite(NetTable activeSession, ImageHelperSymbolSite parentLock)
        {
            filterHandleAndoptionsCache = activeSession;
            valuesInstanceAndoptionsCache = parentLock;
        }

        /// <summary>
        /// Replaces the domain's aliasing with a configuration at its own address that has both
        /// alias parts set to Domain.NoAlias.
        /// </summary>
        static void ViewBuilderAndSaveStream(Domain activeSession)
        {
            activeSession.UpdateAliasingConfiguration(new AliasingConfiguration(activeSession.Address, Domain.NoAlias, Domain.NoAlias));
        }

        public void CheckDiskAndSaveStream()
        {
            foreach (var domain in filterHandleAndoptionsCache.AllDomains)
            {
                DeleteActivatorAndSaveStream(domain);
            }
            NavigatePathAndSaveStream();
        }

        void DeleteActivatorAndSaveStream(Domain activeSession)
        {
            var bindingInstance = activeSession.Aliasing;
            // Domains with no alias are left untouched and add nothing to the set.
            if (bindingInstance == Domain.NoAlias)
            {
                return;
            }
            bool isBeginning;
            // When isBeginning is true, the link is written on the target; otherwise it is made
            // from this domain.
            var type = valuesInstanceAndoptionsCache.NavigateAssemblyAndSaveStream(bindingInstance, out isBeginning);
            // An alias that resolves to no domain is dropped by resetting this domain, and nothing
            // is recorded.
            if (type == null)
            {
                ViewBuilderAndSaveStream(activeSession);
                return;
            }
            else if (isBeginning)
            {
                // The target gets a configuration whose second part is this domain's address.
                type.UpdateAliasingConfiguration(new AliasingConfiguration(type.Address, activeSession.Address, Domain.NoAlias));
            }
            else
            {
                // Links this domain to the target, passing true as the second argument.
                activeSession.ConnectOutlineAndSaveStream(type, true);
            }

            // Recorded so the second pass leaves this target's aliasing in place.
            firstValuesAndoptionsCache.Add(type);
        }

        void NavigatePathAndSaveStream()
        {
            // Picks domains that another domain aliases but that no first-pass resolution reached,
            // and resets each of them.
            foreach (var domain in filterHandleAndoptionsCache.AllDomains
                .Where(activeSession => activeSession.AliasedBy != Domain.NoAlias && ConnectPcitureAndSaveStream(activeSession)))
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        /// <summary>
        /// Managed cleanup runs only when canDisposeManagedResources is true.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    firstValuesAndoptionsCache.Clear();

                    valuesInstanceAndoptionsCache = null;
                    filterHandleAndoptionsCache = null;
                }
            }
            finally
            {
                // Placed in finally so base disposal still runs if clearing throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// True when the domain was not recorded in the first pass, so it is eligible for reset.
        /// </summary>
        bool ConnectPcitureAndSaveStream(Domain activeSession)
        {
            return !firstValuesAndoptionsCache.Contains(activeSession);
        }
    }
}
