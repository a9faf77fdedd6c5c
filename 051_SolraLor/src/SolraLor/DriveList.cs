using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	/// <summary>
	/// Updates domains, host aliases and host groupings.
	/// </summary>
	internal class DriveList
	{
		/// <summary>
		/// Snapshot.
		/// </summary>
		private readonly Snapshot snapshot;

		/// <summary>
		/// Snapshotted host resolver.
		/// </summary>
		private readonly HostsResolver hostsResolver;

		/// <summary>
		/// Snapshotted hosts.
		/// </summary>
		private readonly SnapshottedHost[] snapshottedHosts;

		/// <summary>
		/// Hosts updater.
		/// </summary>
		private readonly DockingPaneTree hostsUpdater;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="snapshot">
		/// Snapshot.
		/// </param>
		/// <param name="hostsResolver">
		/// Snapshotted host resolver.
		/// </param>
		public DriveList(Snapshot snapshot, HostsResolver hostsResolver)
		{
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;
			// Hosts are resolved once here; every later step reuses the same resolved array.
			this.snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
			this.hostsUpdater = new DockingPaneTree(this.snapshottedHosts);
		}

		/// <summary>
		/// Updates domains, host aliases and host groupings.
		/// </summary>
		public void DeployDeployment()
		{
			// Host updates run first so connections, permissions, tags and labels are applied to
			// hosts that are already updated.
			hostsUpdater.SelectSolution(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			this.RegisterConnections(CoreComponentsImporter.ConnectionsManager);
			this.RegisterPermissions(CoreComponentsImporter.PermissionsManager);
			this.CloneGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
			this.RegisterLabellingSystems(
				PRIRORA.SolraLor.Labelling.LabellingManager.Instance,
				CoreComponentsImporter.NetTableProvider.NetTable);
		}

		/// <summary>
		/// Applies updates that are dependant on hosts being resolved.
		/// </summary>
		public void BatchBuildServer()
		{
			// The steps that depend on resolved hosts are kept apart from DeployDeployment so the
			// caller can run them at a later point.
			hostsUpdater.JoinPane(
				CoreComponentsImporter.DomainsManager,
				CoreComponentsImporter.NetTableProvider.NetTable);

			hostsUpdater.GenerateAspect(CoreComponentsImporter.DomainsManager);
		}

		/// <summary>
		/// Registers connections.
		/// </summary>
		private void RegisterConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray());
		}

		/// <summary>
		/// Registers permissions.
		/// </summary>
		private void RegisterPermissions(PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
		{
			foreach (var permission in this.snapshot.Permissions)
			{
				// Both ends of each permission are mapped from snapshot addresses to registered
				// addresses before it is registered.
				var appliesTo = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.AppliesTo);
				var target = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.Target);
				var newPermission = permission.GetEquivalent(appliesTo, target);
				permissionsManager.Register(newPermission);
			}
		}

		/// <summary>
		/// Clones the global tags and creates references to them from objects.
		/// </summary>
		private void CloneGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
		{
			// Snapshots may carry no global tags or labelling systems; those steps are then
			// skipped.
			if (this.snapshot.GlobalTags == null)
			{
				return;
			}

			// Tags are cloned before references are resolved, so the lookup already holds the
			// targets the domain tags point to.
			globalTagsRegistry.CloneProcess(this.snapshot.GlobalTags);

			// Generate and resolve references in domain tags.
			globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(domain => 
				(domain.Tags == null)
					? Enumerable.Empty<GlobalTagReference>()
					: domain.Tags.OfType<GlobalTagReference>()));
		}

		/// <summary>
		/// Registers labelling systems.
		/// </summary>
		private void RegisterLabellingSystems(PRIRORA.SolraLor.Labelling.LabellingManager labellingManager, NetTable netTable)
		{
			if (this.snapshot.LabellingSystems == null)
			{
				return;
			}

			labellingManager.LoadSnapshot(this.snapshot.LabellingSystems, netTable);
		}
	}
}
