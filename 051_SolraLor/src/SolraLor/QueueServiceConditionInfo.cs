using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Updates registered hosts in an SolraLor instance from snapshot.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	internal sealed class QueueServiceConditionInfo
	{
		#region Fields

		/// <summary>
		/// The trace source.
		/// </summary>
		internal static readonly SeverityTraceSource activeManager = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

		/// <summary>
		/// Net table of the SolraLor instance.
		/// </summary>
		private readonly NetTable netTable;

		/// <summary>
		/// Domains manager of the SolraLor instance.
		/// </summary>
		private readonly DomainsManager domainsManager;

		/// <summary>
		/// Hosts manager of the SolraLor instance.
		/// </summary>
		private readonly HostsManager hostsManager;

		/// <summary>
		/// Specifier of which local host information to load from snapshot; may be <c>null</c>.
		/// </summary>
		private readonly ISpecifiesSnapshotLoadOfLocalHost snapshotFilter;

		#endregion

		#region Constructor

		/// <summary>
		/// The snapshotFilter import is optional, so it is null when no export exists. In that case
		/// no local-host data is restored.
		/// </summary>
		[ImportingConstructor]
		private QueueServiceConditionInfo(ViewSettingsConditionInfo netTableProvider, DomainsManager domainsManager, HostsManager hostsManager, [Import(AllowDefault = true)] ISpecifiesSnapshotLoadOfLocalHost snapshotFilter)
		{
			// Save specifier which filters-out snapshotted information that we want to skip
			this.domainsManager = domainsManager;
			this.hostsManager = hostsManager;
			netTable = netTableProvider.ReplaceControl;
			this.snapshotFilter = snapshotFilter;
		}

		#endregion

		#region API

		/// <summary>
		/// Updates registered hosts to match those recovered from snapshot.
		/// </summary>
		/// <param name="snapshottedHosts">Hosts recovered from snapshot.</param>
		public void CheckMenu(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			foreach(var selection in snapshottedHosts)
				UpdateHost(selection);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Updates a host to match the <paramref name="snapshottedHost"/>.
		/// </summary>
		private void UpdateHost(SnapshottedHost snapshottedHost)
		{
			// Update local host separately
			Host host = snapshottedHost.RegisteredHost;
			// The local host never goes through the classification check or the full update. At
			// most, the domains chosen by the filter are restored for it.
			if (IsLocalHost(host.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}

			// Bail out if incoming host cannot replace existing one
			if (CanReplace(host, snapshottedHost) == false)
				return;

			// Register host
			using(PackageCollectionConditionInfo hostUpdater = new PackageCollectionConditionInfo(snapshottedHost, netTable, domainsManager))
				hostUpdater.ShowRegistryAndDisconnectNetwork();

			// Report load
			QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
		}

		/// <summary>
		/// Updates details of local host to match those in a snapshot.
		/// </summary>
		private void UpdateLocalHost(SnapshottedHost snapshottedHost)
		{
			// Get the snapshotted host
			Host host = snapshottedHost.Host;

			// Bail out if no domains are to be loaded
			if (snapshotFilter == null)
			{
				QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
				return;
			}

			// Determine which domains to update
			var domainsToLoadFromSnapshot = snapshotFilter.GetSubDomainsToLoadFromSnapshot(host);
			// A null result and an empty result are both treated as "load nothing".
			if (domainsToLoadFromSnapshot == null || domainsToLoadFromSnapshot.Count == 0)
			{
				QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
				return;
			}

			// Clone all the nominated domains from the snapshotted host, ready to re-register.
			var domainsToRegister = domainsToLoadFromSnapshot.DeepClones().ToArray();
			QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, domainsToRegister.Length);

			// Re-register the domains - these will effectively replace those in the registry, when they are not locked-down.
			var unregisteredDomains = domainsManager.Register(domainsToRegister);
			// Domains that are locked down come back as unregistered. This is traced as an error
			// but does not stop the rest of the load.
			if (unregisteredDomains.Count > 0)
			{
				QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Error, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, unregisteredDomains.AsString(true, false, " "));
			}
		}

		/// <summary>
		/// Returns <c>true</c> if a host ID is that of the local host.
		/// </summary>
		private bool IsLocalHost(HostID hostId)
		{
			return hostId == netTable.OpenAssistantAndDisconnectNetwork;
		}

		/// <summary>
		/// Returns <c>true</c> if a snapshot host can replace an existing registry host.
		/// </summary>
		/// <param name="host">Host that exists in current registry.</param>
		/// <param name="snapshottedHost">Host referred to by the snapshot.</param>
		private bool CanReplace(Host host, SnapshottedHost snapshottedHost)
		{
			Classification detectedDeviceClassification = host.Classification;
			Classification snapshottedDeviceClassification = snapshottedHost.Host.Classification;

			// Accept if detected device type matches the snapshotted one
			if (detectedDeviceClassification.Equals(snapshottedDeviceClassification))
				return true;

			QueueServiceConditionInfo.activeManager.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
				snapshottedDeviceClassification, detectedDeviceClassification);
			return false;
		}

		#endregion
	}
}
