/*
 * Restores a whole snapshot into the live managers. The constructor resolves the snapshot's hosts
 * once and wraps them in an AssistantScopePluginEventArgs loader. FormatPciture publishes the
 * hosts, registers connections, registers re-addressed permissions, and loads global tags and
 * labelling systems. CopyActivity runs the loader's DeleteImage and then ResolveTreeNode. All
 * targets come from CoreComponentsImporter and LabellingManager.Instance.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	internal class ConnectionOptionsPluginEventArgs
	{
		private readonly Snapshot snapshot;

		private readonly HostsResolver hostsResolver;

		private readonly SnapshottedHost[] snapshottedHosts;

		private readonly AssistantScopePluginEventArgs hostsLoader;

		public ConnectionOptionsPluginEventArgs(Snapshot snapshot, HostsResolver hostsResolver)
		{
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;
			// Resolved in the constructor, so FormatPciture and CopyActivity both work on the same
			// fixed set of resolved hosts.
			snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
			hostsLoader = new AssistantScopePluginEventArgs(snapshottedHosts);
		}

		public void FormatPciture()
		{
			hostsLoader.PublishQueue(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			RegisterConnections(CoreComponentsImporter.ConnectionsManager);
			RegisterPermissions(CoreComponentsImporter.PermissionsManager);
			LoadGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
			LoadLabellingSystems(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
		}

		public void CopyActivity()
		{
			hostsLoader.DeleteImage(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			hostsLoader.ResolveTreeNode(CoreComponentsImporter.DomainsManager);
		}

		private void RegisterConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
		}

		private void RegisterPermissions(PermissionsManager permissionsManager)
		{
			foreach (Permission item in snapshot.Permissions)
			{
				// The permission's AppliesTo and Target snapshot addresses are each mapped to
				// registered addresses through the resolved hosts. GetEquivalent then builds the
				// permission for those registered addresses.
				Address registeredAddress = hostsResolver.GetRegisteredAddress(snapshottedHosts, item.AppliesTo);
				Address registeredAddress2 = hostsResolver.GetRegisteredAddress(snapshottedHosts, item.Target);
				permissionsManager.Register(item.GetEquivalent(registeredAddress, registeredAddress2));
			}
		}

		private void LoadGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
		{
			// Without snapshot global tags, neither deployment nor reference resolution takes
			// place.
			if (snapshot.GlobalTags == null)
			{
				return;
			}
			globalTagsRegistry.DeployFunction(snapshot.GlobalTags);
			// References are gathered from every domain in the net table. Domains with null Tags
			// add nothing, and only GlobalTagReference entries are passed on.
			globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(domain =>
			{
				var tags = domain.Tags;
				if (tags == null)
				{
					return Enumerable.Empty<GlobalTagReference>();
				}
				return tags.OfType<GlobalTagReference>();
			}));
		}

		private void LoadLabellingSystems(LabellingManager labellingManager, NetTable netTable)
		{
			// A null labelling-systems section leaves the labelling manager untouched.
			if (snapshot.LabellingSystems == null)
			{
				return;
			}
			labellingManager.LoadSnapshot(snapshot.LabellingSystems, netTable);
		}
	}
}
