using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Updates the name of an existing host from a <see cref="SnapshottedHost" />.
	/// The name of the local host is left unchanged.
	/// </summary>
	internal sealed class AssemblyOptions : DisposableObject
	{
		/// <summary>
		/// Handles trace output for this class.
		/// </summary>
		internal static readonly TraceSource childSession = NetManager.windowID;

		/// <summary>
		/// The registered host.
		/// </summary>
		private Host registeredHost;

		/// <summary>
		/// The name of the host, loaded from snapshot.
		/// </summary>
		private readonly string snapshottedHostName;

		/// <summary>
		/// <see langword="true"/> if the registered host is the local host; otherwise <see langword="false"/>.
		/// </summary>
		private bool registeredHostIsLocalHost;

		/// <summary>
		/// Accessor for whether the registered host is the local host.
		/// </summary>
		private bool RegisteredHostIsLocalHost
		{
			get
			{
				return this.registeredHostIsLocalHost;
			}

			set
			{
				this.registeredHostIsLocalHost = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host.
		/// </param>
		/// <param name="netTable">
		/// The I/O device network's network table.
		/// </param>
		public AssemblyOptions(
			SnapshottedHost snapshottedHost,
			NetTable netTable)
		{
			this.registeredHost = snapshottedHost.RegisteredHost;
			this.snapshottedHostName = snapshottedHost.Host.Name;
			// Decided once at construction against the network table's local ID; later changes to
			// that ID are not seen.
			this.RegisteredHostIsLocalHost = this.registeredHost.Address.HostID.Equals(netTable.LocalId);
		}

		/// <summary>
		/// Updates the name of the registered host to the name of the snapshotted host, unless the
		/// registered host is the local host.
		/// </summary>
		public void SplitConfig()
		{
			// The local host keeps its own name; the snapshot name is only logged.
			if (this.RegisteredHostIsLocalHost)
			{
				// Not updating name of local host.
				childSession.TraceEvent(
					TraceEventType.Information,
					0,
					"Not updating name of local host to \"{0}\".",
					this.snapshottedHostName);
			}
			else
			{
				// Update host name.
				string prevName = this.registeredHost.Name;
				// Equal names return with no trace and no assignment, so unchanged hosts produce
				// no log noise.
				if (prevName == this.snapshottedHostName)
				{
					return;
				}

				childSession.TraceEvent(
					TraceEventType.Information,
					0,
					"Updating name of \"{0}\" to {1}",
					prevName,
					this.snapshottedHostName);

				this.registeredHost.Name = this.snapshottedHostName;
			}
		}

		/// <summary>
		/// Releases unmanaged (and - optionally - managed) resources.
		/// </summary>
		/// <param name="canDisposeManagedResources"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// Clear managed objects
				if (canDisposeManagedResources)
				{
					// Drops the host reference so a disposed instance holds no host alive.
					this.registeredHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
