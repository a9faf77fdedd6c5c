/*
 * Gathers six shared services behind one shared export, so a single importer can reach them all
 * through one object.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	/// <summary>
	/// The Shared policy gives one instance per container, so every importer sees the same set of
	/// services.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class PaneProviderRegistryTree
	{
		/// <summary>
		/// The container sets these imports after construction through the private setters, so they
		/// hold no value inside a constructor.
		/// </summary>
		[Import]
		public ContextRegistryTree NetTableProvider { get; private set; }

		[Import]
		public DomainsManager DomainsManager { get; private set; }

		[Import]
		public HostsManager HostsManager { get; private set; }

		[Import]
		public ConnectionsManager ConnectionsManager { get; private set; }

		[Import]
		public PermissionsManager PermissionsManager { get; private set; }

        [Import]
        public GlobalTagsRegistry GlobalTagsRegistry { get; private set; }
	}
}
