using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Static class used to update registered hosts which are specified in a snapshot.
	/// </summary>
	internal static class HostUpdater
	{
		#region Class Data

		internal static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");
		private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;
		private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;
		private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;
		#endregion

		#region Public Interface

		/// <summary>
		/// Updates the registered hosts which are contained in the passed snapshotted hosts.
		/// </summary>
		/// <param name="snapshottedHosts">Snapshotted hosts that are to be used to update registered hosts.</param>
		/// <remarks>
		/// An exception encountered while updating a host is not caught here, so the hosts which follow it will not be updated.
		/// </remarks>
		public static void UpdateRegisteredHostsFromSnapshot(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			foreach (var snapshottedHost in snapshottedHosts)
			{
				UpdateSingleHost(snapshottedHost);
			}
		}
		#endregion

		#region Methods
		
		private static void UpdateSingleHost(SnapshottedHost snapshottedHost)
		{
			var snapshotHost = snapshottedHost.RegisteredHost;

			// Update localhost if required:
			if (IsLocalHost(snapshotHost.Address.HostID))
			{
				UpdateLocalHost(snapshottedHost);
				return;
			}

			// Check classification:
			// If the classification of a snapshotted host has changed, abort, as it will have been necessary to 
			// remove the registered host earlier and new host registration routine had been trying to add it back 
			// in.
			if (!CheckClassification(snapshotHost, snapshottedHost))
				return;

			// Update the snapshotted registered host with present values of owned host domains:
			using (var synchroniser = new RegisteredHostPopulator(snapshottedHost, netTable, domainsManager))
				synchroniser.Populate();

			trace.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
		}

		private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
		{
			var recoveredLocalhost = snapshottedHost.Host;
			// A null specifier turns local host restoration off completely.
			if (localHostSpecifier == null)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);
				return;
			}
			// This specifier is consulted every single time the method is called, so that it can be made adaptive.
			var domainsToLoad = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(recoveredLocalhost);
			// Null and empty are both taken to mean nothing should be loaded.
			if (domainsToLoad == null || domainsToLoad.Count == 0)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", snapshottedHost);
				return;
			}

			// Deep-copied so the domains registered are separate from the specifier's own objects.
			var registerableDomains = domainsToLoad.DeepClones().ToArray();		// Deep copy.
			trace.TraceEvent(TraceEventType.Information, 0, "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, registerableDomains.Length);
			// Failures are only traced; the domains that did register are left in place.
			var failures = domainsManager.Register(registerableDomains);
			if (failures.Count > 0)
				trace.TraceEvent(TraceEventType.Error, 0, "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}", snapshottedHost, failures.AsString(true, false, " "));
		}

		private static bool IsLocalHost(HostID hostID)
		{
			return (hostID == netTable.LocalId);
		}

		/// <summary>
		/// Any difference in classification rejects the update; equality is decided by the current
		/// classification's Equals.
		/// </summary>
		private static bool CheckClassification(Host host, SnapshottedHost snapshottedHost)
		{
			var currentClassification = host.Classification;
			var snapshotClassification = snapshottedHost.Host.Classification;
			if (currentClassification.Equals(snapshotClassification))
				return true;

			trace.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", snapshotClassification, currentClassification);
			return false;
		}
		#endregion
	}
}
