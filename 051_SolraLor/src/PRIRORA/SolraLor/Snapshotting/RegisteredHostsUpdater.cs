/*
 * Applies a sequence of resolved snapshot hosts to the registered tables, one host at a time. A
 * host whose registered HostID equals the table's LocalId is routed to UpdateLocalHost. That path
 * never copies the host itself; it only registers deep clones of whatever sub-domains the
 * specifier nominates. Every other host is updated through RegisteredHostUpdater, but only when
 * the registered and snapshot classifications are equal. The table, specifier and domains manager
 * are captured in static fields once, at type initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
namespace PRIRORA.SolraLor.Snapshotting
{
	internal static class RegisteredHostsUpdater
	{
		internal static readonly SeverityTraceSource TraceSource =
			new SeverityTraceSource(
				"SolraLor.Snapshotting.RegisteredHostsUpdater");

		/// <summary>
		/// As a static readonly field, this keeps the table that was provided when the type was
		/// initialized.
		/// </summary>
		private static readonly NetTable RegisteredNetTable =
			SolraLor.CoreComponentsImporter.NetTableProvider.NetTable;

		private static readonly ISpecifiesSnapshotLoadOfLocalHost
			SnapshotLoadSpecifier =
			SnapshotLoadOfLocalHostSpecifier.Instance;

		private static readonly DomainsManager RegisteredDomainsManager =
			SolraLor.CoreComponentsImporter.DomainsManager;


		/// <summary>
		/// Each host must already have a registered host, because UpdateRegisteredHost reads its
		/// address before doing anything else.
		/// </summary>
		public static void UpdateRegisteredHosts(
			IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			foreach (SnapshottedHost snapshottedHost in snapshottedHosts)
			{
				UpdateRegisteredHost(snapshottedHost);
			}
		}


		private static void UpdateRegisteredHost(
			SnapshottedHost snapshottedHost)
		{
			// This is the registered host, not the snapshot one. The local-host test and the
			// classification check both run against it.
			Host host = snapshottedHost.RegisteredHost;

			if (IsLocalHost(host.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}

			// A mismatch is logged as an Error and the host is skipped without throwing, so the
			// remaining hosts are still updated.
			if (!IsClassificationMatching(host, snapshottedHost))
			{
				return;
			}

			using (RegisteredHostUpdater updater =
				new RegisteredHostUpdater(
					snapshottedHost,
					RegisteredNetTable,
					RegisteredDomainsManager))
			{
				updater.UpdateRegisteredHost();
			}

			TraceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"Updated registered host with host \"{0}\" recovered"
				+ " from snapshot.",
				snapshottedHost.Host);
		}
		
		
		/// <summary>
		/// Only the sub-domains chosen by the specifier are registered. Names, aliases and grouping
		/// of the local host are not touched here.
		/// </summary>
		private static void UpdateLocalHost(
			SnapshottedHost snapshottedHost)
		{
			Host host = snapshottedHost.Host;

			// The default action if no special SnapshotLoadSpecifier is
			// registered is to do nothing. It is up to special applications
			// to decide what to do with the local host snapshot. The idea is
			// that plugins only need to worry about plugin data.
			if (SnapshotLoadSpecifier == null)
			{
				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"UpdateLocalHost({0}):"
					+ " Not restoring any snapshot data for local host.",
					snapshottedHost);
				return;
			}

			HashSet<Domain> domainsToLoad =
				SnapshotLoadSpecifier.GetSubDomainsToLoadFromSnapshot(
				host);

			// Both a null set and an empty set mean "load nothing".
			if (domainsToLoad == null || domainsToLoad.Count == 0)
			{
				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"UpdateLocalHost({0}): Specifier has specified"
					+ " no domains to be loaded from snapshot.",
					snapshottedHost);
				return;
			}

			// Never use the snapshot instance directly here, to avoid
			// unwanted modifications.
			Domain[] domainsToRegister = domainsToLoad.DeepClones().ToArray();

			TraceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"UpdateLocalHost({0}): Specifier has nominated {1}"
				+ " domains to be loaded.",
				snapshottedHost,
				domainsToRegister.Length);
			
			// Register reports failures by returning the domains it rejected. These are only
			// logged here, and the method carries on.
			List<Domain> domainsFailedToRegister =
				RegisteredDomainsManager.Register(domainsToRegister);

			if (domainsFailedToRegister.Count > 0)
			{
				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"UpdateLocalHost({0}): Failed to register one or more"
					+ " domains:\n{1}",
					snapshottedHost,
					domainsFailedToRegister.AsString(true, false));
			}

			// We probably don't want to do anything with the aliases or
			// the shorthand of the local host, as these are left to the
			// application to administer.
		}


		/// <summary>
		/// The comparison is against the registered table's LocalId, so a snapshot host resolved to
		/// the local machine's entry counts as local.
		/// </summary>
		private static bool IsLocalHost(HostID hostId)
		{
			return hostId == RegisteredNetTable.LocalId;
		}


		private static bool IsClassificationMatching(
			Host host,
			SnapshottedHost snapshottedHost)
		{
			var hostClassification = host.Classification;
			var snapshottedHostClassification =
				snapshottedHost.Host.Classification;

			if (hostClassification.Equals(snapshottedHostClassification))
			{
				return true;
			}

			TraceSource.TraceEvent(
				TraceEventType.Error,
				0,
				"Classification \"{0}\" of snapshotted host"
				+ " does not match registered \"{1}\", so aborting update.",
				snapshottedHostClassification,
				hostClassification);
			return false;
		}
	}
}
