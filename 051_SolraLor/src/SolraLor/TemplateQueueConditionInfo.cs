using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// Object which facilitates loading of a snapshot into the SolraLor.
	/// </summary>
	/// <remarks>
	/// When loading a snapshot, all the outstanding host information in snapshot must be resolved.  This is done in the
	/// constructor of this class, which is not suitable for registration by any IOC.
	/// </remarks>
	internal class TemplateQueueConditionInfo
	{
		#region Fields

		/// <summary>
		/// Snapshot to load.
		/// </summary>
		private readonly Snapshot snapshot;

		/// <summary>
		/// Resolver of snapshotted hosts and addresses.
		/// </summary>
		private readonly HostsResolver hostsResolver;

		/// <summary>
		/// The <see cref="SnapshottedHost"/> instances resolved from <see cref="snapshot"/>.
		/// </summary>
		private readonly SnapshottedHost[] resolvedHosts;

		/// <summary>
		/// Transformer object for snapshotted aliases.
		/// </summary>
		private readonly LineSetConditionInfo aliasTransformer;

		#endregion

		#region Constructors

		/// <summary>
		/// Hosts are resolved once, here, and every later load step uses that same result. Two
		/// instances built from one snapshot can therefore resolve differently if the registry
		/// changes in between.
		/// </summary>
		public TemplateQueueConditionInfo(Snapshot snapshot, HostsResolver hostsResolver)
		{
			// Save required parameters
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;

			// Resolve hosts ID's into discovered hosts, with resolved host ID's
			resolvedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);

			// Create alias manager using resolved info
			aliasTransformer = new LineSetConditionInfo(resolvedHosts);
		}

		#endregion

		#region API

		/// <summary>
		/// Loads snapshot information into SolraLor.
		/// </summary>
		/// <param name="networkManagement">Encapsulates a collection of SolraLor components.</param>
		/// <param name="registeredHostsUpdater">Updater of registered hosts (unused).</param>
		public void FormatLine(RegistrySettingsConditionInfo networkManagement, QueueServiceConditionInfo registeredHostsUpdater)
		{
			// Override aliases of all discovered hosts by replacing with snapshot info
			aliasTransformer.LoadCondition(networkManagement.DomainsManager, networkManagement.NetTableProvider.ReplaceControl);

			// Override endpoints & costs
			LoadConnections(networkManagement.ConnectionsManager);

			// Override permissions
			LoadPermissions(networkManagement.PermissionsManager);

			// Override global tags
			LoadGlobalTags(networkManagement.GlobalTagsRegistry, networkManagement.NetTableProvider.ReplaceControl);
		}

		/// <summary>
		/// Updates registered hosts to match snapshot.
		/// </summary>
		/// <param name="networkManagement">Provides the SolraLor containing the hosts to update.</param>
		/// <param name="registeredHostsUpdater">Updater of registered hosts.</param>
		public void CheckMenu(RegistrySettingsConditionInfo networkManagement, QueueServiceConditionInfo registeredHostsUpdater)
		{
			// Update discovery aliases for any matching hosts in snapshot
			aliasTransformer.DisconnectNetwork(registeredHostsUpdater, networkManagement.DomainsManager, networkManagement.NetTableProvider.ReplaceControl);

			// Update domains with changes from snapshot
			aliasTransformer.ReplaceControl(networkManagement.DomainsManager);
		}

		/// <summary>
		/// Loads the configuration for the endpoints from the snapshot.
		/// </summary>
		private void LoadConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(snapshot.NetTable.PrintOptionsAndDisconnectNetwork.ToArray());
		}

		/// <summary>
		/// Loads the permissions from the snapshot.
		/// </summary>
		private void LoadPermissions(PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
		{
			foreach(var offering in snapshot.Permissions)
			{
				// Both ends of each permission are mapped from their snapshot host IDs to the
				// addresses registered now, so a permission follows a host whose ID has changed.
				Address appliesTo = hostsResolver.GetRegisteredAddress(resolvedHosts, offering.AppliesTo);
				Address target = hostsResolver.GetRegisteredAddress(resolvedHosts, offering.Target);
				permissionsManager.Register(offering.GetEquivalent(appliesTo, target));
			}
		}

		/// <summary>
		/// Loads the global app tags from the snapshot.
		/// </summary>
		/// <param name="registry">Global tags registry to which to load the snapshotted tags.</param>
		/// <param name="netTable">Lookup object with any required ID mappings.</param>
		private void LoadGlobalTags(GlobalTagsRegistry registry, PRIRORA.SolraLor.NetTable netTable)
		{
			// Bail out if snapshot has no tags
			if (snapshot.GlobalTags == null)
				return;

			// Use snapshotted tags to populate registry
			registry.CheckSelection(snapshot.GlobalTags);

			// Resolve references to domains
			PRIRORA.SolraLor.Tagging.GlobalTagsExtensions.ResolveReferences(registry.Lookup, netTable.ReplaceCommandAndDisconnectNetwork.SelectMany(domain => (IEnumerable<ITag>)domain.Tags ?? Enumerable.Empty<ITag>()).OfType<GlobalTagReference>());
		}

		#endregion
	}
}
