/*
 * Applies each snapshotted host to its registered counterpart. Hosts whose registered ID equals
 * the net table's LocalId get no host-level update. Instead, the local-host load specifier chooses
 * sub-domains, which are registered with the domains manager. Other hosts are updated only when
 * the registered and snapshot classifications are equal. The update itself is done by an
 * AspectSetPluginEventArgs, which applies name, aliases and grouping. The net table, specifier and
 * domains manager are read once into static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal static class AssistantInfoPluginEventArgs
	{
		internal static readonly SeverityTraceSource captionSet = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

		private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

		/// <summary>
		/// May be null; UpdateLocalHost then restores no snapshot data for the local host and only
		/// traces that fact.
		/// </summary>
		private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostLoadSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

		private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

		/// <summary>
		/// Hosts are handled one at a time in enumeration order. Nothing is caught here, so an
		/// exception from one host stops the remaining ones.
		/// </summary>
		public static void FormatPciture(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			foreach (SnapshottedHost item in snapshottedHosts)
			{
				UpdateHost(item);
			}
		}

		private static void UpdateHost(SnapshottedHost snapshottedHost)
		{
			Host registeredHost = snapshottedHost.RegisteredHost;
			// The local check runs before the classification check. The local host therefore never
			// reaches the classification comparison or AspectSetPluginEventArgs.
			if (IsLocalHost(registeredHost.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}
			if (!ClassificationsMatch(registeredHost, snapshottedHost))
			{
				return;
			}
			// The AspectSetPluginEventArgs constructor throws ArgumentException for an unresolved
			// host. The exception is not caught here and propagates to FormatPciture's caller.
			using (AspectSetPluginEventArgs aspectSetPluginEventArgs = new AspectSetPluginEventArgs(snapshottedHost, netTable, domainsManager))
			{
				aspectSetPluginEventArgs.RemoveAspect();
			}
			AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
		}

		private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
		{
			Host host = snapshottedHost.Host;
			if (localHostLoadSpecifier == null)
			{
				AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
				return;
			}
			HashSet<Domain> subDomainsToLoadFromSnapshot = localHostLoadSpecifier.GetSubDomainsToLoadFromSnapshot(host);
			// A null set and an empty set are treated alike: nothing is loaded.
			if (subDomainsToLoadFromSnapshot == null || subDomainsToLoadFromSnapshot.Count == 0)
			{
				AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
				return;
			}
			Domain[] array = subDomainsToLoadFromSnapshot.DeepClones().ToArray();
			AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, array.Length);
			// The returned list is treated as the domains that failed to register. A non-empty
			// list is only traced at Information level and does not stop anything.
			List<Domain> list = domainsManager.Register(array);
			if (list.Count > 0)
			{
				AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, list.AsString(true, false, " ", null, null));
			}
		}

		private static bool IsLocalHost(HostID hostId)
		{
			return hostId == netTable.LocalId;
		}

		private static bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
		{
			PRIRORA.NetworkTypes.IODevice.Classification classification = registeredHost.Classification;
			PRIRORA.NetworkTypes.IODevice.Classification classification2 = snapshottedHost.Host.Classification;
			// On mismatch the error is traced and the host is skipped, leaving its registered data
			// unchanged.
			if (classification.Equals(classification2))
			{
				return true;
			}
			AssistantInfoPluginEventArgs.captionSet.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", classification2, classification);
			return false;
		}
	}
}
