/*
 * Reconciles domain aliasing in two passes. First, every domain listed by the NetTable that has an
 * alias is looked up through the settings object, and the target it finds is linked and recorded.
 * Second, any domain still marked as aliased but never recorded as a target has its aliasing
 * cleared. The recorded set persists until Dispose.
 */
using System.Collections.Generic;

using System.Linq;

using PRIRORA.SolraLor;

using PRIRORA.UtilsLib;

using Domains = PRIRORA.SolraLor.Domains;


namespace SolraLor
{
	internal sealed class SolutionConverterActivityService : DisposableObject
	{
		public SolutionConverterActivityService(NetTable categoryHeader, ControlSettingsActivityService containerInstance)
		{
			this.propStoreAvailableAndlogCount = categoryHeader;
			this.childDataAndlogCount = containerInstance;
		}
		
		/// <summary>
		/// Example: suppose A's Aliasing holds B's address and the lookup returns B with the flag
		/// set. Then B gets the configuration B.Address, A.Address, NoAlias. Without the flag, B is
		/// passed to A's SortPluginAndClonePane instead.
		/// </summary>
		private void OrderSelectionAndClonePane(Domains.Domain categoryHeader)
		{
			Address a = categoryHeader.Aliasing;
			
			if (a == Domains.Domain.NoAlias)
			{
				return;
			}
			
			bool fieldResourceData;
			
			Domains.Domain t = this.childDataAndlogCount.EditNetworkAndClonePane(a, out fieldResourceData);
			
			// When the alias resolves to no domain, A's aliasing is reset to its own address with
			// NoAlias in the other two slots, and nothing is added to the set.
			if (t == null)
			{
				SolutionConverterActivityService.GeneratePackageAndClonePane(categoryHeader);
				
				return;
			}
			if (fieldResourceData)
			{
				t.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(t.Address, categoryHeader.Address, Domains.Domain.NoAlias));
			}
			else
			{
				categoryHeader.SortPluginAndClonePane(t, true);
			}
			
			// Recording the target keeps it from being reset in DeployAndClonePane.
			this.pathInstanceAndlogCount.Add(t);
		}
		
		public void CloseFunctionAndClonePane()
		{
			foreach (var itemOffsets in this.propStoreAvailableAndlogCount.DetachProjectAndClonePane)
			{
				OrderSelectionAndClonePane(itemOffsets);
			}
			// Must run after the loop, because only then does the set hold every target.
			DeployAndClonePane();
		}


		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// After disposal the NetTable field is null, so CloseFunctionAndClonePane would
				// throw.
				if (canDisposeManagedResources)
				{
					
					this.pathInstanceAndlogCount.Clear();
					this.childDataAndlogCount = null;
					this.propStoreAvailableAndlogCount = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
		
		private static void GeneratePackageAndClonePane(Domains.Domain categoryHeader)
		{
			categoryHeader.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(categoryHeader.Address, Domains.Domain.NoAlias, Domains.Domain.NoAlias));
		}
		
		private void DeployAndClonePane()
		{
			// Only domains with an AliasedBy value reach the set check, and each of those that is
			// missing from the recorded targets is reset.
			foreach (var dt in from dw in this.propStoreAvailableAndlogCount.DetachProjectAndClonePane where dw.AliasedBy != Domains.Domain.NoAlias where this.ReduceLineAndClonePane(dw) select dw)
			{
				dt.UpdateAliasingConfiguration(new Domains.AliasingConfiguration(dt.Address, Domains.Domain.NoAlias, Domains.Domain.NoAlias));
			}
		}


		
		private bool ReduceLineAndClonePane(Domains.Domain categoryHeader)
		{
			return !this.pathInstanceAndlogCount.Contains(categoryHeader);
		}
		
		private readonly HashSet<Domains.Domain> pathInstanceAndlogCount = new HashSet<Domains.Domain>();
		
		private NetTable propStoreAvailableAndlogCount;
		
		private ControlSettingsActivityService childDataAndlogCount;
	}
}
