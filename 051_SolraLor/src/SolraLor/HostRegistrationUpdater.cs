/*
 * Restores registrations from a snapshot into the core components. AddinDictionaryPaneEditor
 * resolves the snapshot's hosts once in its constructor. DeployDeployment updates the hosts and
 * then registers connections, permissions with remapped addresses, global tags and labelling;
 * OpenSolution runs the other two host steps. ClientSerializerPaneEditor handles each snapshotted
 * host in turn. The local host only gets the subdomains its specifier picks, and any other host is
 * updated through ConnectionConverterPaneEditor only when its classification matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Snapshotting;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	internal class AddinDictionaryPaneEditor
	{
		private readonly Snapshot snapshot;
		private readonly HostsResolver hostsResolver;
		private readonly SnapshottedHost[] snapshottedHosts;
		private readonly MenuTypePaneEditor hostsUpdater;

		public AddinDictionaryPaneEditor(Snapshot snapshot, HostsResolver hostsResolver)
		{
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;

			// The resolved hosts are kept in one array, shared by hostsUpdater and by the address
			// mapping in RegisterPermissions.
			snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
			hostsUpdater = new MenuTypePaneEditor(snapshottedHosts);
		}

		public void DeployDeployment()
		{
			// Host updates run first, followed by connections, permissions, global tags and
			// labelling.
			hostsUpdater.ExtractDrive(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			RegisterConnections(CoreComponentsImporter.ConnectionsManager);
			RegisterPermissions(CoreComponentsImporter.PermissionsManager);
			RegisterGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
			LoadLabelling(PRIRORA.SolraLor.Labelling.LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
		}

		public void OpenSolution()
		{
			hostsUpdater.SplitFunction(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			hostsUpdater.ConnectDevice(CoreComponentsImporter.DomainsManager);
		}

		private void RegisterConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
		}

		private void RegisterPermissions(PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
		{
			foreach (var entry in snapshot.Permissions)
			{
				// The AppliesTo and Target addresses of each permission entry are mapped to
				// registered addresses through the resolved hosts, and the equivalent entry built
				// from them is registered.
				var appliesTo = hostsResolver.GetRegisteredAddress(snapshottedHosts, entry.AppliesTo);
				var target = hostsResolver.GetRegisteredAddress(snapshottedHosts, entry.Target);
				permissionsManager.Register(entry.GetEquivalent(appliesTo, target));
			}
		}

		private void RegisterGlobalTags(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
		{
			// With no global tags, both the registration and the reference resolution below are
			// skipped.
			if (snapshot.GlobalTags == null)
				return;

			globalTagsRegistry.RegisterAddin(snapshot.GlobalTags);
			// Global tag references in every domain's Tags are resolved against the registry's
			// Lookup; a domain whose Tags is null adds nothing.
			PRIRORA.SolraLor.Tagging.GlobalTagsExtensions.ResolveReferences(globalTagsRegistry.Lookup, netTable.AllDomains.SelectMany(domain => domain.Tags?.OfType<PRIRORA.SolraLor.Tagging.GlobalTagReference>() ?? Enumerable.Empty<PRIRORA.SolraLor.Tagging.GlobalTagReference>()));
		}

		private void LoadLabelling(PRIRORA.SolraLor.Labelling.LabellingManager labellingManager, NetTable netTable)
		{
			// With no labelling systems, LoadSnapshot is not called.
			if (snapshot.LabellingSystems == null)
				return;

			labellingManager.LoadSnapshot(snapshot.LabellingSystems, netTable);
		}
	}

	internal static class ClientSerializerPaneEditor
	{
		/// <summary>
		/// These static fields are read once from CoreComponentsImporter when the type initialises,
		/// and every later call uses those same instances.
		/// </summary>
		private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;
		private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;
		private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

		internal static readonly SeverityTraceSource valuesDisposed = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

		public static void DeployDeployment(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			foreach (var snapshottedHost in snapshottedHosts)
				UpdateHost(snapshottedHost);
		}

		private static void UpdateHost(SnapshottedHost snapshottedHost)
		{
			var host = snapshottedHost.RegisteredHost;
			// The local host never reaches the classification check or the name, alias and
			// grouping updater.
			if (IsLocalHost(host.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}

			if (!ClassificationMatches(host, snapshottedHost))
				return;

			// The updater is disposed right after AddPlugin, and the success trace is written only
			// once that has finished.
			using (var updater = new ConnectionConverterPaneEditor(snapshottedHost, netTable, domainsManager))
			{
				updater.AddPlugin();
			}
			valuesDisposed.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
		}

		private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
		{
			var snapshottedLocalHost = snapshottedHost.Host;
			// With no specifier, no snapshot data is restored for the local host.
			if (localHostSpecifier == null)
			{
				valuesDisposed.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
				return;
			}

			var unmanagedDomains = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(snapshottedLocalHost) ;
			// A null or empty domain list also restores nothing.
			if (unmanagedDomains == null || unmanagedDomains.Count == 0)
			{
				valuesDisposed.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
				return;
			}

			var domains = unmanagedDomains.DeepClones().ToArray();
			valuesDisposed.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, domains.Length);

			// The collection returned by Register is treated as the list of failures, so any
			// nonzero count is traced.
			var registered = domainsManager.Register(domains);
			if (registered.Count > 0)
			{
				valuesDisposed.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, registered.AsString(true, false, " "));
			}
		}

		private static bool IsLocalHost(HostID hostId)
		{
			return hostId == netTable.LocalId;
		}

		private static bool ClassificationMatches(PRIRORA.SolraLor.Domains.Host registeredHost, SnapshottedHost snapshottedHost)
		{
			var classification = registeredHost.Classification;
			var snapshotClassification = snapshottedHost.Host.Classification;
			// On a mismatch the error is traced and false is returned, so UpdateHost leaves that
			// registered host unchanged.
			if (classification.Equals(snapshotClassification))
				return true;

			valuesDisposed.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", snapshotClassification, classification);

			return false;
		}
	}
}
