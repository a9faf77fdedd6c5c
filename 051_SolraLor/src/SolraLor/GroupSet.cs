using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Encapsulates a snapshotted host and a reification of it within the <see cref="NetTable"/>.
	/// </summary>
	internal sealed class GroupSet : DisposableObject
	{
		/// <summary>
		/// The trace source that is used by this class.
		/// </summary>
		internal static readonly TraceSource previousNode = NetManager.nameAvailable;

		/// <summary>
		/// The registered host that belongs to this <see cref="GroupSet"/> instance.
		/// </summary>
		Host registeredHost;

		/// <summary>
		/// The name of the snapshotted host that belongs to this <see cref="GroupSet"/> instance.
		/// </summary>
		readonly string snapshottedHostName;

		/// <summary>
		/// Indicates whether the registered host belongs to the local host.
		/// </summary>
		bool registeredHostIsLocalHost;

		/// <summary>
		/// Gets a value indicating whether the registered host belongs to the local host.
		/// </summary>
		bool RegisteredHostIsLocalHost
		{
			get
			{
				return registeredHostIsLocalHost;
			}
			set
			{
				registeredHostIsLocalHost = value;
			}
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="GroupSet"/> class with the specified snapshotted host
		/// and <see cref="NetTable"/>.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host.
		/// </param>
		/// <param name="netTable">
		/// The <see cref="NetTable"/> that will contain the registered host.
		/// </param>
		public GroupSet( SnapshottedHost snapshottedHost, NetTable netTable )
		{
			registeredHost            = snapshottedHost.RegisteredHost;
			snapshottedHostName       = snapshottedHost.Host.Name;
			// Decided once at construction, so a change of the table's local id later does not
			// affect this instance.
			RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals( netTable.LocalId );
		}

		/// <summary>
		/// Updates the name of the registered host.
		/// </summary>
		public void RemoveSelection()
		{
			// The local host keeps its own name; a snapshot never renames it.
			if( RegisteredHostIsLocalHost )
			{
				previousNode.TraceEvent( TraceEventType.Information,
										 0,
										 "Not updating name of local host to \"{0}\".",
										 this.snapshottedHostName );
				return;
			}

			string selection = registeredHost.Name;
			// Ordinal string comparison, so a name that differs only in case is still written
			// back.
			if( selection == snapshottedHostName )
				return;

			previousNode.TraceEvent( TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", selection, snapshottedHostName );

			registeredHost.Name = this.snapshottedHostName;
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
					// Drops the host reference so a disposed instance no longer keeps the
					// registered host alive.
					registeredHost = null;
				}
			}
			finally
			{
				base.Dispose( canDisposeManagedResources );
			}
		}
	}
}
