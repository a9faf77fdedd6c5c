/*
 * Applies a snapshot to the managed network configuration in two separate calls. The constructor
 * resolves the snapshot's hosts against registered hosts once. That resolved array is shared by
 * the hosts loader and by permission remapping. LoadConfiguration hands the hosts to the loader,
 * then registers connections, permissions, global tags and labelling systems from the snapshot.
 * FinaliseHosts completes host handling through the same loader instance.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using SolraLorSnapshot = PRIRORA.SolraLor.Snapshot;

namespace SolraLor
{
	/// <summary>
	/// Class used to apply the contents of a snapshot to the managed network configuration.
	/// </summary>
	internal class SnapshotApplier
	{
		#region Class Data

		private readonly SolraLorSnapshot snapshot;
		private readonly HostsResolver hostsResolver;
		private readonly SnapshottedHost[] snapshottedHosts;
		private readonly Control hostsLoader;

		#endregion

		#region Construction

		/// <summary>
		/// Initialises a new <see cref="SnapshotApplier"/> instance.
		/// </summary>
		/// <param name="snapshot">The snapshot to be applied.</param>
		/// <param name="hostsResolver">The resolver used to match snapshotted hosts to registered hosts.</param>
		public SnapshotApplier(SolraLorSnapshot snapshot, HostsResolver hostsResolver)
		{
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;
			// Hosts are resolved only once, here, so the host loader and LoadPermissions both work
			// from the same snapshot-to-registered mapping.
			this.snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
			this.hostsLoader = new Control(this.snapshottedHosts);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Applies hosts, connections, permissions, global tags and labelling systems from the snapshot.
		/// </summary>
		public void LoadConfiguration()
		{
			this.hostsLoader.ExtractAssembly(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			this.LoadConnections(CoreComponentsImporter.ConnectionsManager);
			this.LoadPermissions(CoreComponentsImporter.PermissionsManager);
			this.LoadGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
			this.LoadLabellingSystems(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
		}

		/// <summary>
		/// Completes the application of the snapshotted hosts.
		/// </summary>
		public void FinaliseHosts()
		{
			// Both calls act on the loader instance already used by LoadConfiguration, so its
			// state carries over between the two methods.
			this.hostsLoader.ProcessContext(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			this.hostsLoader.ReplaceMemory(CoreComponentsImporter.DomainsManager);
		}

		private void LoadConnections(ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray<Connection>());
		}

		private void LoadPermissions(PermissionsManager permissionsManager)
		{
			foreach (Permission permission in this.snapshot.Permissions)
			{
				// Both ends of each permission are looked up in the resolved hosts. The permission
				// registered is therefore an equivalent built on the looked-up addresses rather
				// than the snapshot's own.
				var appliesTo = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.AppliesTo);
				var target = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, permission.Target);
				permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
			}
		}

		private void LoadGlobalTags(GlobalTagsRegistry registry, NetTable netTable)
		{
			// A snapshot without global tags leaves the registry and all tag references untouched.
			if (this.snapshot.GlobalTags == null)
				return;

			registry.UnregisterPane(this.snapshot.GlobalTags);
			// Every domain in the net table is scanned, and domains whose tags are null contribute
			// nothing through GetGlobalTagReferences.
			GlobalTagsExtensions.ResolveReferences(registry.Lookup, netTable.AllDomains.SelectMany<Domain, GlobalTagReference>(GetGlobalTagReferences));
		}

		private void LoadLabellingSystems(LabellingManager labellingManager, NetTable netTable)
		{
			if (this.snapshot.LabellingSystems == null)
				return;

			labellingManager.LoadSnapshot(this.snapshot.LabellingSystems, netTable);
		}

		private static IEnumerable<GlobalTagReference> GetGlobalTagReferences(Domain domain)
		{
			var tags = domain.Tags;
			if (tags == null)
				return Enumerable.Empty<GlobalTagReference>();

			// OfType drops both tags of other types and null entries.
			return tags.OfType<GlobalTagReference>();
		}

		#endregion
	}
}
