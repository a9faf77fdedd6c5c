/*
 * Reconciles aliasing across every domain in a NetTable. For each domain with an alias address,
 * the resolver finds a target; if none is found, the source's aliasing is reset. Found targets are
 * recorded, and a later sweep resets any domain still marked as aliased by another but absent from
 * that record.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace SolraLor {
	internal sealed class SelectionQueueGroupAttribute : DisposableObject {
		private NetTable netTable;
		private PaneAttributeGroupAttribute aliasResolver;
		private HashSet<Domain> resolvedTargets = new HashSet<Domain>();

		public SelectionQueueGroupAttribute(NetTable netTable, PaneAttributeGroupAttribute aliasResolver) {
			this.netTable = netTable;
			this.aliasResolver = aliasResolver;
		}

		private static void ClearAliasing(Domain domain) {
			domain.UpdateAliasingConfiguration( new AliasingConfiguration( domain.Address, Domain.NoAlias, Domain.NoAlias ) );
		}

		/// <summary>
		/// Resolution must run before the sweep, because the sweep spares only domains added to
		/// resolvedTargets during resolution.
		/// </summary>
		public void ListMenuAndClearServer() {
			foreach ( Domain current in this.netTable.AllDomains ) {
				this.ResolveAlias( current );
			}
			this.ClearStaleAliasedBy();
		}

		private void ResolveAlias(Domain source) {
			Address aliasing = source.Aliasing;
			if ( aliasing == Domain.NoAlias ) {
				return;
			}
			bool updateTarget;
			Domain target = this.aliasResolver.ClearAndClearServer( aliasing, out updateTarget );
			if ( target == null ) {
				SelectionQueueGroupAttribute.ClearAliasing( source );
				return;
			}
			// The resolver's out flag decides whether the target is rewritten as aliased by this
			// source, with no alias of its own, or the source attaches itself to the target.
			if ( updateTarget ) {
				target.UpdateAliasingConfiguration( new AliasingConfiguration( target.Address, source.Address, Domain.NoAlias ) );
			} else {
				source.ListGroupAndClearServer( target, true );
			}
			this.resolvedTargets.Add( target );
		}

		private void ClearStaleAliasedBy() {
			foreach ( Domain domain in (from d in this.netTable.AllDomains
				where d.AliasedBy != Domain.NoAlias
				select d).Where<Domain>( new Func<Domain, bool>( this.IsNotResolvedTarget ) ) ) {
				domain.UpdateAliasingConfiguration( new AliasingConfiguration( domain.Address, Domain.NoAlias, Domain.NoAlias ) );
			}
		}

		/// <summary>
		/// References are dropped only on managed disposal; base disposal still runs in finally if
		/// clearing throws.
		/// </summary>
		protected override void Dispose(bool canDisposeManagedResources) {
			try {
				if ( canDisposeManagedResources ) {
					this.resolvedTargets.Clear();
					this.aliasResolver = null;
					this.netTable = null;
				}
			} finally {
				base.Dispose( canDisposeManagedResources );
			}
		}

		private bool IsNotResolvedTarget(Domain domain) {
			return !this.resolvedTargets.Contains( domain );
		}
	}
}
