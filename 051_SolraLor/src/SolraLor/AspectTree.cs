#region Using Directives

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

#endregion

namespace SolraLor
{
	/// <summary>
	/// Encapsulates a snapshotted host and a reification of it within the <see cref="NetTable"/>.
	/// </summary>
	internal sealed class AspectTree : DisposableObject
	{
		/// <summary>
		/// The trace source that is used by this class.
		/// </summary>
		internal static readonly TraceSource previousNode = NetManager.nameAvailable;
		/// <summary>
		/// The snapshotted host.
		/// </summary>
		SnapshottedHost snapshottedHost;

		/// <summary>
		/// The registered hosts <see cref="Address"/>.
		/// </summary>
		Address registeredAddress;

		/// <summary>
		/// The <see cref="NetTable"/> that contains the registered host.
		/// </summary>
		NetTable netTable;

		/// <summary>
		/// The <see cref="DomainsManager"/> used to manage domains
		/// </summary>
		DomainsManager domainsManager;

		/// <summary>
		/// Gets the <see cref="Host"/> that is encapsulated by this instance.
		/// </summary>
		Host SnapshotHost
		{
			get
			{
				return snapshottedHost.Host;
			}
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="AspectTree"/> class with the specified snapshotted host,
		/// <see cref="NetTable"/> and <see cref="DomainsManager"/>.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host.
		/// </param>
		/// <param name="netTable">
		/// The <see cref="NetTable"/> that will contain the registered host.
		/// </param>
		/// <param name="domainsManager">
		/// The <see cref="DomainsManager"/> used to manage domains.
		/// </param>
		public AspectTree( SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager )
		{
			// Both checks fail fast, because FindQueue dereferences the host and the registered
			// host without further null tests.
			if( snapshottedHost.Host == null )
				throw new ArgumentException( "Host provided by snapshotted host is null", nameof( snapshottedHost ) );

			if( !snapshottedHost.IsResolved )
				throw new ArgumentException( "Host ID has not been resolved", nameof( snapshottedHost ) );

			this.snapshottedHost = snapshottedHost;
			registeredAddress = this.snapshottedHost.RegisteredHost.Address;
			this.netTable       = netTable;
			this.domainsManager = domainsManager;
		}

		/// <summary>
		/// Updates the registered host with the information contained in the snapshotted host.
		/// </summary>
		public void FindQueue()
		{
			// The name is set first; aliases, group and domains are applied afterwards against the
			// same registered host id.
			using( var gh = new GroupSet( snapshottedHost, netTable ) )
			{
				gh.RemoveSelection();
			}

			SetAliases();
			AssignToGroup();
			using ( var lh = new DeviceStack ( snapshottedHost, domainsManager ) )
			{
				lh.CopyTextFile ( );
			}
		}

		/// <summary>
		/// Sets the aliases for the registered host to be those of the snapshotted host.
		/// </summary>
		void SetAliases()
		{
			// Clones the aliases so the table never shares alias objects with the snapshot.
			var aliases = SnapshotHost.Aliases.DeepClones().ToList();

			// When the registered host's id differs from the snapshotted device id, the old id is
			// kept as an extra alias. For example, a snapshot with two aliases gives the table
			// three.
			if( snapshottedHost.IsNewAlias )
				aliases.Add( new Alias( SnapshotHost.DeviceID ) );

			netTable.SetHostAliases( snapshottedHost.RegisteredHostId, aliases.ToArray() );
		}

		/// <summary>
		/// Assigns the registered host to the group of the snapshotted host.
		/// </summary>
		void AssignToGroup()
		{
			GroupingID groupingId = SnapshotHost.GroupingID;

			// A snapshotted host with no group leaves the registered host's current group
			// unchanged.
			if( groupingId != null )
			{
				domainsManager.AssignToGroup( registeredAddress, groupingId );
			}
		}

		/// <summary>
		/// Disposes and optionally releases managed resources used by this instance.
		/// </summary>
		/// <param name="canDisposeManagedResources">
		/// Pass <c>true</c> to dispose managed resources; otherwise pass <c>false</c>.
		/// </param>
		protected override void Dispose( bool canDisposeManagedResources )
		{
			try
			{
				if( canDisposeManagedResources )
				{
					domainsManager  = null;
					netTable        = null;
					snapshottedHost = null;
				}
			}
			finally
			{
				base.Dispose( canDisposeManagedResources );
			}
		}
	}
}
