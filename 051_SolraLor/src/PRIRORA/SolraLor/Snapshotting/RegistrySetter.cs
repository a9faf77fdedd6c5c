/*
 * Restores a snapshot's registry-wide data against the hosts that are currently registered. The
 * constructor resolves the snapshot hosts once and builds an ActivityInfoDiffer from them.
 * RegisterIndependentActivityInfo then registers activity info, connections, permissions, global
 * tags and labelling systems, in that order. UnregisterDependentActivityInfo uses the same differ
 * to remove dependent info, and then independent info and empty domains.
 */
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
namespace PRIRORA.SolraLor.Snapshotting
{
	internal class RegistrySetter
	{
		private readonly Snapshot snapshotRegistration;
		private readonly HostsResolver hostsResolver;
		/// <summary>
		/// This is computed once in the constructor and reused by every permission translation, so
		/// all permissions see the same host mapping.
		/// </summary>
		private readonly SnapshottedHost[] resolvedSnapshottedHosts;
		private readonly ActivityInfoDiffer activityDiffer;

		public RegistrySetter(
			Snapshot snapshotRegistration,
			HostsResolver hostsResolver)
		{
			this.snapshotRegistration = snapshotRegistration;
			this.hostsResolver = hostsResolver;
			resolvedSnapshottedHosts =
				hostsResolver.ResolveHostsInSnapshot(snapshotRegistration);
			// The differ receives the same resolved hosts, so activity registration and permission
			// mapping agree on which registered host each snapshot host became.
			activityDiffer = new ActivityInfoDiffer(resolvedSnapshottedHosts);
		}

		public void RegisterIndependentActivityInfo()
		{
			activityDiffer.RegisterIndependentActivityInfo(
				CoreComponentsImporter.DomainsManager,
				CoreComponentsImporter.NetTableProvider.NetTable);

			RegisterConnections(
				CoreComponentsImporter.ConnectionsManager);

			RegisterPermissions(
				CoreComponentsImporter.PermissionsManager);

			RegisterGlobalTags(
				CoreComponentsImporter.GlobalTagsRegistry,
				CoreComponentsImporter.NetTableProvider.NetTable);

			AssignLabelingSystems(
				LabellingManager.Instance,
				CoreComponentsImporter.NetTableProvider.NetTable);
		}

		public void UnregisterDependentActivityInfo()
		{
			activityDiffer.UnregisterDependentActivityInfo(
				CoreComponentsImporter.DomainsManager,
				CoreComponentsImporter.NetTableProvider.NetTable);

			activityDiffer.UnregisterIndependentActivityInfoAndEmptyDomains(
				CoreComponentsImporter.DomainsManager);
		}


		/// <summary>
		/// Connections are registered exactly as stored in the snapshot, without translating their
		/// addresses.
		/// </summary>
		private void RegisterConnections(
			ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(
				snapshotRegistration.NetTable.Connections.ToArray());
		}


		/// <summary>
		/// Both the AppliesTo and Target addresses of each permission are mapped onto registered
		/// hosts, and an equivalent permission is registered in place of the snapshot instance.
		/// </summary>
		private void RegisterPermissions(
			PermissionsManager permissionsManager)
		{
			foreach (Permission permission in snapshotRegistration.Permissions)
			{
				Address registeredAppliesTo = hostsResolver.GetRegisteredAddress(
					resolvedSnapshottedHosts,
					permission.AppliesTo);

				Address registeredTarget = hostsResolver.GetRegisteredAddress(
					resolvedSnapshottedHosts,
					permission.Target);

				permissionsManager.Register(
					permission.GetEquivalent(registeredAppliesTo, registeredTarget));
			}
		}


		/// <summary>
		/// After the snapshot's tags are registered, every GlobalTagReference on every domain in
		/// the registered table is resolved against the updated lookup. Domains with null Tags
		/// contribute nothing, and a null GlobalTags collection skips this step entirely.
		/// </summary>
		private void RegisterGlobalTags(
			GlobalTagsRegistry globalTagsRegistry,
			NetTable registeredNetTable)
		{
			if (snapshotRegistration.GlobalTags != null)
			{
				globalTagsRegistry.RegisterGlobalTags(
					snapshotRegistration.GlobalTags);

				globalTagsRegistry.Lookup.ResolveReferences(
					registeredNetTable.AllDomains.SelectMany(
						domain => domain.Tags == null ? Enumerable.Empty<GlobalTagReference>() :
							domain.Tags.OfType<GlobalTagReference>()));
			}
		}


		/// <summary>
		/// A null LabellingSystems collection leaves the labelling manager untouched.
		/// </summary>
		private void AssignLabelingSystems(
			LabellingManager labellingManager,
			NetTable registeredNetTable)
		{
			if (snapshotRegistration.LabellingSystems != null)
			{
				labellingManager.LoadSnapshot(
					snapshotRegistration.LabellingSystems,
					registeredNetTable);
			}
		}
	}
}
