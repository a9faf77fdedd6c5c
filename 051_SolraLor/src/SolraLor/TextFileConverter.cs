using PRIRORA.SolraLor.Domains;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;
using System.Diagnostics.CodeAnalysis;

namespace SolraLor
{
	/// <summary>
	/// Resolves circular references in domain collections
	/// </summary>
	internal sealed class TextFileConverter : DisposableObject
	{
		#region Construction
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="domains">collection of orphan domains to resolve</param>
		/// <param name="cache">the cache</param>
		public TextFileConverter (NetTable domains, ActivitySet cache)
		{
			this.db = domains ;
			this.cache = cache ;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// A temporary circuit breaker that will force a database to be treated as a SoL+ db
		/// </summary>
		/// <param name="domain">to load as SoL+</param>
		private static void LoadDatabase (Domain domain)
		{
			// Clears both alias slots so the domain stands as an unaliased main entry with its own
			// address; used when no component owns the alias.
			domain.UpdateAliasingConfiguration (new AliasingConfiguration (
				domain.Address,
				Domain.NoAlias, Domain.NoAlias)) ;
		}
		#endregion

		#region Private fields
		/// <summary>
		/// Prevents stack overflow - once we have handled a database, it's finished, so we can register that to avoid going around in circles
		/// </summary>
		private HashSet <Domain> doneDatabases = new HashSet <Domain> ();
		private NetTable db ;
		private ActivitySet cache ;
		#endregion

		#region ResolveAssistant Members
		/// <summary>
		/// Resolves every domain, then rebuilds the bookmark
		/// </summary>
		public void AddPlugin ()
		{
			// Every domain is visited before any trunk is set, so aliasing changes made here
			// cannot break the chain still being walked.
			foreach (var domain in db.AllDomains)
			{
				EditNode (domain) ;
			}

			// Must run after the loop above, because it relies on doneDatabases being fully
			// populated.
			RebuildBookmark () ;
		}

		/// <summary>
		/// Edit a node
		/// </summary>
		/// <param name="domain"></param>
		private void EditNode (Domain domain)
		{
			var aliasedBy = domain.Aliasing ;

			// Domains already unaliased need no work and are not added to doneDatabases.
			if (aliasedBy == Domain.NoAlias)
				return ;

			// Find the database that this is aliased by
			bool thisIsNotTheOriginalAppointment ;
            // The out flag decides below whether the component becomes the main entry or the
            // domain resolves against it.
            var component = cache.SplitPath(aliasedBy, out thisIsNotTheOriginalAppointment);

            // A null component means nothing claims the alias; the domain is made its own trunk
            // and is not recorded as done.
            if (component == null)
            {
                /*
                 * This means there's no database for the alias. Ideally this means there's two databases running on the same montage, which is wrong, but could be OK.
                 * Treat this as an instance of a 'SoL+' database
                 */
                LoadDatabase (domain) ;
                return ;
            }

            // Here the component, not the domain, is reconfigured: it keeps its address, takes
            // this domain's address in the second slot and NoAlias in the third.
            if (thisIsNotTheOriginalAppointment)
            {
                // We don't actually want to resolve against the component itself, instead we want to make those selected tree contents the 'main' collection by stating they are aliased by noAlias
                component.UpdateAliasingConfiguration (new AliasingConfiguration (
                    component.Address,
                    domain.Address,
                    Domain.NoAlias)) ;
            }
            else
            {
                // Aliasing is left unchanged here; RebuildBookmark makes the final change once
                // every domain has been resolved.
                domain.ResolveBuilder(component, true);

                /*
                 * Add this node. However, we don't want to immediately change the aliasing of it yet, because we want to ensure we resolve everything first. Otherwise there's a risk we'll end up
                 * with things being connected in circles, and not resolved.
                 */
            }

			// Records the component, not the domain, so RebuildBookmark skips it when choosing
			// orphans to make into trunks.
			doneDatabases.Add (component) ;
		}

        /// <summary>
        /// Rebuilds the bookmark - basically just makes sure every aliased node is redirected to noAlias, rather than appointing circularly against each other
        /// </summary>
        private void RebuildBookmark ()
        {
            // Rebuild the bookmark. Every orphan node should move to appointing against air
            foreach (var domain in db.AllDomains.Where(r => r.AliasedBy != Domain.NoAlias).Where(CopyProcess))
            {
                // Basically make this the 'trunk' for the domain in question
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(
                    domain.Address,
                    Domain.NoAlias,
                    Domain.NoAlias));
            }
        }
        #endregion

        #region Disposable
        /// <summary>
        /// Dispose of any resources
        /// </summary>
        /// <param name="disposing">true if this is a deliberate (rather than garbage collected) dispose</param>
        protected override void Dispose (bool disposing)
		{
			// The finally block ensures the base dispose still runs if clearing the fields throws.
			try
			{
				if (disposing)
				{
					// Only on deliberate dispose; afterwards db and cache are null, so AddPlugin
					// can no longer be used.
					doneDatabases.Clear () ;
					cache = null ;
					db = null ;
				}
			}
			finally
			{
				base.Dispose (disposing) ;
			}
		}
        #endregion

        /// <summary>
        /// Determines if the domain has already been done or not
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        private bool CopyProcess(Domain domain)
        {
            // Only domains whose component was never recorded as done count as orphans to be made
            // into trunks.
            return !doneDatabases.Contains(domain);
        }
    }
}
