using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Encapsulates methods used to create an SolraLor and pre-configure it with data stored in a snapshot.
	/// </summary>
	internal class ToolboxDictionary
	{
		/// <summary>
		/// The <see cref="Snapshot"/> from which to load data.
		/// </summary>
		readonly Snapshot snapshot;

		/// <summary>
		/// The <see cref="HostsResolver"/> used to intelligently resolve registered hosts from the snapshot.
		/// </summary>
		readonly HostsResolver hostsResolver;

		/// <summary>
		/// The snapshot's hosts that, after being resolved, will be used to generate other parts of the snapshot.
		/// </summary>
		readonly SnapshottedHost[] snapshottedHosts;

		/// <summary>
		/// The object that pre-configures and restores hosts from the snapshot.
		/// </summary>
		readonly PluginDictionary hostsConfigurator;

		/// <summary>
		/// Initialises a new instance of the <see cref="ToolboxDictionary"/> class with the specified snapshot and
		/// hosts resolver.
		/// </summary>
		/// <param name="snapshot">
		/// The <see cref="Snapshot"/> from which to load data.
		/// </param>
		/// <param name="hostsResolver">
		/// The <see cref="HostsResolver"/> used to resolve registered hosts from the snapshot.
		/// </param>
		public ToolboxDictionary( Snapshot snapshot, HostsResolver hostsResolver )
		{
			this.snapshot          = snapshot;
			this.hostsResolver     = hostsResolver;
			// Hosts are resolved once here, and the same array feeds the host configurator and the
			// address mapping for permissions.
			this.snapshottedHosts  = hostsResolver.ResolveHostsInSnapshot( snapshot );
			this.hostsConfigurator = new PluginDictionary( this.snapshottedHosts );
		}

		/// <summary>
		/// Assigns the <see cref="Snapshot"/> to the SolraLor.
		/// </summary>
		public void DisableConnection()
		{
			// Hosts are configured first because the connection, permission, tag and label steps
			// that follow refer to the table's registered hosts and domains.
			this.hostsConfigurator.JoinEditor( CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable );
			RegisterConnections( CoreComponentsImporter.ConnectionsManager );
			RegisterPermissions( CoreComponentsImporter.PermissionsManager );
			UpdateGlobalTags( CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable );
			LoadLabellingSystems( LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable );
		}

		/// <summary>
		/// Restores registered hosts from the snapshot, for all registered hosts that have actually been preconfigured.
		/// </summary>
		public void ExtractActivity()
		{
			this.hostsConfigurator.AttachCondition( CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable );
			this.hostsConfigurator.GenerateDialog( CoreComponentsImporter.DomainsManager );
		}

		/// <summary>
		/// Assigns the <see cref="Connection"/>s in the snapshot to the specified registrator.
		/// </summary>
		/// <param name="connectionsManager">
		/// The <see cref="ConnectionsManager"/> to whom the connections are to be registered.
		/// </param>
		void RegisterConnections( ConnectionsManager connectionsManager )
		{
			connectionsManager.Register( this.snapshot.NetTable.Connections.ToArray() );
		}

		/// <summary>
		/// Assigns the <see cref="Permission"/>s in the snapshot to the specified registrator.
		/// </summary>
		/// <param name="permissionsManager">
		/// The <see cref="PermissionsManager"/> to whom the permissions are to be registered.
		/// </param>
		void RegisterPermissions( PermissionsManager permissionsManager )
		{
			foreach( Permission permission in this.snapshot.Permissions )
			{
				// Permissions are stored with snapshot addresses; each end is translated to the
				// address of the host it now resolves to before it is registered.
				Address sourceAddress =
					this.hostsResolver.GetRegisteredAddress( this.snapshottedHosts,
															 permission.AppliesTo );
				Address targetAddress =
					this.hostsResolver.GetRegisteredAddress( this.snapshottedHosts,
															 permission.Target );

				permissionsManager.Register( permission.GetEquivalent( sourceAddress, targetAddress ) );
			}
		}

		/// <summary>
		/// Updates the registry of global tags using the snapshot's record of global tags.
		/// </summary>
		/// <param name="globalTagsRegistry">
		/// The <see cref="GlobalTagsRegistry"/> to update.
		/// </param>
		/// <param name="netTable">
		/// The <see cref="NetTable"/> containing domains with the tags in question.
		/// </param>
		void UpdateGlobalTags( GlobalTagsRegistry globalTagsRegistry, NetTable netTable )
		{
			// A snapshot without global tags leaves the registry as it is instead of clearing it.
			if( this.snapshot.GlobalTags == null )
				return;

			globalTagsRegistry.EditEditor( this.snapshot.GlobalTags );

			// Runs after the registry update so references held by domain tags point at the new
			// tag objects; domains with null Tags add nothing.
			globalTagsRegistry.Lookup.ResolveReferences(
				netTable.AllDomains.SelectMany( domain => domain.Tags?.OfType<GlobalTagReference>() ??
														  Enumerable.Empty<GlobalTagReference>() ) );
		}

		/// <summary>
		/// Loads the labelling systems from the snapshot.
		/// </summary>
		/// <param name="labellingManager">
		/// The <see cref="LabellingManager"/> object to which the systems should be assigned.
		/// </param>
		/// <param name="netTable">
		/// The <see cref="NetTable"/> containing the domains to be labelled.
		/// </param>
		void LoadLabellingSystems( LabellingManager labellingManager, NetTable netTable )
		{
			// A null set means the snapshot holds no labelling data, so the existing systems are
			// kept.
			if( this.snapshot.LabellingSystems == null )
				return;

			labellingManager.LoadSnapshot( this.snapshot.LabellingSystems, netTable );
		}
	}
}
