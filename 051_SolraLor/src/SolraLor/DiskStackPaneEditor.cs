/*
 * Copies a snapshot host's name onto its registered host, except when that registered host is the
 * local one. The constructor keeps the registered host and the snapshot name, and decides once
 * whether the host is local by comparing its HostID with netTable.LocalId. DisposeQueue then sets
 * the name only when it differs.
 */
using System.Diagnostics;

namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Snapshotting;
	using PRIRORA.UtilsLib;

	internal sealed class DiskStackPaneEditor : DisposableObject
	{
		internal static readonly TraceSource activeSyncObject = NetManager.valuesDisposed;

		public DiskStackPaneEditor(SnapshottedHost snapshottedHost, NetTable netTable)
		{
			registeredHost = snapshottedHost.RegisteredHost;
			snapshotName = snapshottedHost.Host.Name;

			// The local-host test is fixed at construction, so a later change to LocalId does not
			// affect this instance.
			RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
		}

		private Host registeredHost;
		private readonly string snapshotName;
		private bool registeredHostIsLocalHost;

		private bool RegisteredHostIsLocalHost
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

		public void DisposeQueue()
		{
			// The local host keeps its current name; the skipped name is only traced.
			if (RegisteredHostIsLocalHost)
			{
				activeSyncObject.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", snapshotName);
				return;
			}

			var oldName = registeredHost.Name;
			// Equal names return with no trace and no write.
			if (oldName == snapshotName)
				return;

			activeSyncObject.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", oldName, snapshotName);
			registeredHost.Name = snapshotName;
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					// Only the host reference is cleared; the snapshot name is readonly and stays.
					registeredHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
