namespace SolraLor
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Snapshotting;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Serialises deployment for updating hosts.
	/// </summary>
	internal static class DeploymentSerializer
	{
		/// <summary>
		/// Handles trace output for this class.
		/// </summary>
		internal static readonly SeverityTraceSource windowID = new SeverityTraceSource(
			"SolraLor.Snapshotting.RegisteredHostsUpdater");

		/// <summary>
		/// The network table.
		/// </summary>
		private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

		/// <summary>
		/// The local host specifier, which specifies whether to load domains and members from snapshot for the
		/// local host.
		/// </summary>
		private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

		/// <summary>
		/// The domains manager.
		/// </summary>
		private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

		/// <summary>
		/// Updates registered hosts from loaded snapshotted hosts.
		/// </summary>
		/// <param name="snapshottedHosts">
		/// Snapshotted hosts.
		/// </param>
		public static void DeployDeployment(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			// Each host is updated separately; a skipped host does not stop the others.
			foreach (var host in snapshottedHosts)
			{
				UpdateHost(host);
			}
		}

		/// <summary>
		/// Updates a registered host from a snapshotted host.
		/// </summary>
		/// <param name="snapshottedHost">
		/// Snapshotted host, which is used to update the existing host.
		/// </param>
		private static void UpdateHost(SnapshottedHost snapshottedHost)
		{
			Host existingHost = snapshottedHost.RegisteredHost;

			// Check if the host is the localhost.
			if (IsLocalHost(existingHost.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}

			// Compare classifications.
			if (!CompareClassifications(existingHost, snapshottedHost))
			{
				return;
			}

			// Alter remote hosts and update subdomain members.
			using (MenuService updater = new MenuService(
				snapshottedHost,
				DeploymentSerializer.netTable,
				DeploymentSerializer.domainsManager))
			{
				updater.DeployActivator();
			}

			DeploymentSerializer.windowID.TraceEvent(
				TraceEventType.Information,
				0,
				"Updated registered host with host \"{0}\" recovered from snapshot.",
				snapshottedHost.Host);
		}

		/// <summary>
		/// If this is specified, the specifier handles adding local host's domains from snapshot.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host.
		/// </param>
		private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
		{
			Host host = snapshottedHost.Host;

			// With no specifier, or one that names no domains, nothing from the snapshot is
			// applied to the local host.
			if (DeploymentSerializer.localHostSpecifier == null)
			{
				// If specifier isn't specified, don't do anything.
				DeploymentSerializer.windowID.TraceEvent(
					TraceEventType.Information,
					0,
					"UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
					snapshottedHost);

				return;
			}

			HashSet<Domain> subDomainsToLoadFromSnapshot = DeploymentSerializer.localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);

			if ((subDomainsToLoadFromSnapshot == null)
				|| (subDomainsToLoadFromSnapshot.Count == 0))
			{
				// If none are specified, don't do anything.
				DeploymentSerializer.windowID.TraceEvent(
					TraceEventType.Information,
					0,
					"UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
					snapshottedHost);

				return;
			}

			// This array stuff is just an optimisation; the collection is copied before register is called,
			// which enumerates elements during register, so passing an array ensures the collections
			// are the same object.
			var toRegister = subDomainsToLoadFromSnapshot.DeepClones().ToArray();
			DeploymentSerializer.windowID.TraceEvent(
				TraceEventType.Information,
				0,
				"UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
				snapshottedHost,
				toRegister.Length);

			// Register the subdomains.
			List<Domain> failedToRegister = domainsManager.Register(toRegister);
			// Domains that fail to register are only logged; the rest stay registered.
			if (failedToRegister.Count > 0)
			{
				DeploymentSerializer.windowID.TraceEvent(
					TraceEventType.Error,
					0,
					"UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
					snapshottedHost,
					failedToRegister.AsString(true, false, " "));
			}
		}

		/// <summary>
		/// Whether the host ID is the ID of the local host.
		/// </summary>
		/// <param name="hostId">
		/// The host ID.
		/// </param>
		/// <returns>
		/// <see langword="true"/>, if the host ID is the ID of the local host; otherwise <see langword="false"/>.
		/// </returns>
		private static bool IsLocalHost(HostID hostId)
		{
			return hostId == netTable.LocalId;
		}

		/// <summary>
		/// Compares classifications of two hosts, and notifies the user if they do not match.
		/// </summary>
		/// <param name="existing">
		/// The existing host.
		/// </param>
		/// <param name="snapshotted">
		/// The snapshotted host.
		/// </param>
		/// <returns>
		/// <see langword="true"/>, if the classifications of the hosts is the same; otherwise <see langword="false"/>.
		/// </returns>
		private static bool CompareClassifications(Host existing, SnapshottedHost snapshotted)
		{
			var existingClassification = existing.Classification;
			var updateClassification = snapshotted.Host.Classification;

			// Equals is called on the existing value, so a null existing classification would
			// throw here.
			if (existingClassification.Equals(updateClassification))
			{
				return true;
			}

			DeploymentSerializer.windowID.TraceEvent(
				TraceEventType.Error,
				0,
				"Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
				updateClassification,
				existingClassification);

			return false;
		}
	}
}
