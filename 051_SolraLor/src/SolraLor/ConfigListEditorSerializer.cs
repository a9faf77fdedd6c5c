/*
 * Rebuilds alias links across a network table's domains in two passes that share unIPCList. The
 * first pass links each domain that names an alias address to the domain the resolver returns for
 * it, and records that target. The second pass resets every domain still marked as aliased but not
 * recorded, which drops stale links from earlier runs.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class ConfigListEditorSerializer : DisposableObject
    {
        private NetTable netTable;

        /// <summary>
        /// Domains linked during UnregisterIPCDomain; ArrangeUnIPCDomains skips these. Cleared
        /// at the start of each pass and on dispose.
        /// </summary>
        private HashSet<Domain> unIPCList = new HashSet<Domain>();
        private PluginDictionaryEditorSerializer ipResolver;

        public ConfigListEditorSerializer(NetTable _netTable, PluginDictionaryEditorSerializer _ipResolver)
        {
            netTable = _netTable;
            ipResolver = _ipResolver;
        }
        /// <summary>
        /// Points a domain at itself with both alias slots empty; used when its alias address
        /// resolves to nothing.
        /// </summary>
        private static void Track(Domain newDomain)
        {
            newDomain.UpdateAliasingConfiguration(new AliasingConfiguration(newDomain.Address, Domain.NoAlias, Domain.NoAlias));
        }
        /// <summary>
        /// Clearing first matters: a target left over from an earlier call would shield a stale
        /// link from the reset pass.
        /// </summary>
        public void UpdateIPCAliasing()
        {
            unIPCList.Clear();
            foreach (Domain domain in netTable.AllDomains)
            {
                UnregisterIPCDomain(domain);
            }
            ArrangeUnIPCDomains();
        }
        private void UnregisterIPCDomain(Domain fakeDomain)
        {
            Address aliasing = fakeDomain.Aliasing;

            if (aliasing == Domain.NoAlias)
            {
                return;
            }

            bool created;
            Domain domain = ipResolver.GetOrMakeDomain(aliasing, out created);

            // When the resolver returns null, the fake domain's own aliasing is reset and nothing
            // is recorded.
            if (domain == null)
            {
                Track(fakeDomain);

                return;
            }

            // A newly made domain has its configuration written directly, naming the fake domain;
            // an existing one is linked through the fake domain's registration call instead.
            if (created)
            {
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, fakeDomain.Address, Domain.NoAlias));
            }
            else
            {
                fakeDomain.RegisterAliasingDomain(domain, true);
            }

            unIPCList.Add(domain);
        }

        private void ArrangeUnIPCDomains()
        {
            // Only domains with an AliasedBy value that the first pass did not record are reset.
            // For example, if a domain's alias was removed since the last run, its old target gets
            // no record and is cleared.
            foreach (Domain aliasedDomain in netTable.AllDomains
                .Where(new Func<Domain, bool>(domain => domain.AliasedBy != Domain.NoAlias))
                .Where(new Func<Domain, bool>(AdaptDomain)))
            {
                aliasedDomain.UpdateAliasingConfiguration(new AliasingConfiguration(aliasedDomain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        #region IDisposable

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // References are dropped only on the managed path, and base disposal in the
                // finally runs even if clearing throws.
                if (!canDisposeManagedResources)
                {
                    return;
                }

                unIPCList.Clear();
                ipResolver = null;
                netTable = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion

        private bool AdaptDomain(Domain domain)
        {
            return !unIPCList.Contains(domain);
        }
    }
}
