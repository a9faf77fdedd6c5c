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
	/// Static class encapsulating all logic required to update registered hosts with the information contained in snapshotted hosts.
	/// </summary>
	internal static class FileQueue
	{
		/// <summary>
		/// The trace source to be used.
		/// </summary>
		internal static readonly SeverityTraceSource nameAvailable = new SeverityTraceSource( "SolraLor.Snapshotting.RegisteredHostsUpdater" );

		/// <summary>
		/// The <see cref="NetTable"/> that is to be updated.
		/// </summary>
		static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

		/// <summary>
		/// The logic required to determine whether to load the snapshot data.
		/// </summary>
		static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

		/// <summary>
		/// The <see cref="DomainsManager"/>.
		/// </summary>
		static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

		/// <summary>
		/// Updates the hosts in the <see cref="NetTable"/> with the information in the snapshotted hosts.
		/// </summary>
		/// <param name="snapshottedHosts">
		/// The snapshotted hosts.
		/// </param>
		public static void DisableConnection( IEnumerable<SnapshottedHost> snapshottedHosts )
		{
			foreach( SnapshottedHost snapshottedHost in snapshottedHosts )
			{
				UpdateRegisteredHost( snapshottedHost );
			}
		}

		/// <summary>
		/// Updates the registered host corresponding to the specified snapshotted host <see cref="Host"/>.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host containing the state to be loaded.
		/// </param>
		static void UpdateRegisteredHost( SnapshottedHost snapshottedHost )
		{
			Host registeredHost = snapshottedHost.RegisteredHost;

			// The local host is never passed through CanUpdate or AspectTree; only the domains
			// named by the specifier are restored for it.
			if( IsLocalHost( registeredHost.Address.HostID ) )
			{
				UpdateLocalHost( snapshottedHost );
				return;
			}

			// A host whose classification has changed since the snapshot is skipped entirely,
			// keeping its current state.
			if( !CanUpdate( registeredHost, snapshottedHost ) )
				return;

			using ( var ho = new AspectTree ( snapshottedHost, netTable, domainsManager ) )
			{
				ho.FindQueue ( );
			}

			FileQueue.nameAvailable.TraceEvent ( TraceEventType.Information,
												 0,
												 "Updated registered host with host \"{0}\" recovered from snapshot.",
												 snapshottedHost.Host );
		}

		/// <summary>
		/// Updates the local host with the snapshotted local host.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted local host.
		/// </param>
		static void UpdateLocalHost( SnapshottedHost snapshottedHost )
		{
			Host host = snapshottedHost.Host;

			// A null specifier means no snapshot data is restored for the local host.
			if( localHostSpecifier == null )
			{
				FileQueue.nameAvailable.TraceEvent( TraceEventType.Information,
													0,
													"UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
													snapshottedHost );
				return;
			}

			var subDomainsToLoad = localHostSpecifier.GetSubDomainsToLoadFromSnapshot( host );

			if( ( subDomainsToLoad == null ) ||
				( subDomainsToLoad.Count == 0 ) )
			{
				FileQueue.nameAvailable.TraceEvent( TraceEventType.Information,
													0,
													"UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
													snapshottedHost );
				return;
			}

			// Clones the domains so the registered domains share no objects with the specifier's
			// list.
			Domain[] subDomainsArray = subDomainsToLoad.DeepClones ( ).ToArray ( );

			FileQueue.nameAvailable.TraceEvent( TraceEventType.Information,
				0,
				"UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
				snapshottedHost,
				subDomainsArray.Length );

			// Returns the domains that failed; the rest stay registered, so one failure does not
			// roll back the others.
			var failedDomains = domainsManager.Register( subDomainsArray );

			if( failedDomains.Count > 0 )
			{
				FileQueue.nameAvailable.TraceEvent( TraceEventType.Error,
													0,
													"UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
													snapshottedHost,
													failedDomains.AsString( true, false, " " ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether the registered host belongs to the local host.
		/// </summary>
		/// <param name="hostId">
		/// The host ID of the registered host.
		/// </param>
		/// <returns>
		/// <c>true</c> if the registered host belongs to the local host; otherwise, <c>false</c>.
		/// </returns>
		static bool IsLocalHost( HostID hostId )
		{
			return hostId == netTable.LocalId;
		}

		/// <summary>
		/// Gets a value indicating whether the specified registered host can be updated with the given snapshotted host.
		/// </summary>
		/// <param name="registeredHost">
		/// The registered host to be tested.
		/// </param>
		/// <param name="snapshottedHost">
		/// The snapshotted host to be tested.
		/// </param>
		/// <returns>
		/// <c>true</c> if the specified registered host can be updated with the given snapshotted host; otherwise, <c>false</c>.
		/// </returns>
		static bool CanUpdate( Host registeredHost, SnapshottedHost snapshottedHost )
		{
			var hostClassification = registeredHost.Classification;
			var snapshotClassification = snapshottedHost.Host.Classification;

			if ( hostClassification.Equals ( snapshotClassification ) )
				return true;

			FileQueue.nameAvailable.TraceEvent ( TraceEventType.Error,
												 0,
												 "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
												 snapshotClassification, hostClassification );

			return false;
		}
	}
}
