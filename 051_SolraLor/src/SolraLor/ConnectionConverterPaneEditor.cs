/*
 * Copies a resolved snapshotted host's data onto the registered host it was matched to. The
 * constructor rejects a snapshot with no Host or an unresolved ID, then keeps the registered
 * address, net table and domains manager. AddPlugin then runs its steps in a fixed order: the name
 * update through DiskStackPaneEditor, aliases, grouping, and finally
 * StubEditorPaneEditor.ListOutline. Each helper editor is created and disposed inside the same
 * call. Dispose only drops the held references.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.UtilsLib;

	internal sealed class ConnectionConverterPaneEditor : DisposableObject
	{
		internal static readonly TraceSource activeSyncObject = NetManager.valuesDisposed;
		private PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost;

		public ConnectionConverterPaneEditor(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost, PRIRORA.SolraLor.NetTable netTable, PRIRORA.SolraLor.Domains.DomainsManager domainsManager)
		{
			// Both checks throw before any field is set, so a constructed instance always has a
			// Host and a resolved ID for the later steps to read.
			if (snapshottedHost.Host == null)
				throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");

			if (!snapshottedHost.IsResolved)
				throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");

			this.snapshottedHost = snapshottedHost;
			// The address is read once here, and UpdateGrouping uses this cached value rather than
			// reading it again.
			registeredAddress = this.snapshottedHost.RegisteredHost.Address;
			this.netTable = netTable;
			this.domainsManager = domainsManager;
		}

		private PRIRORA.SolraLor.Domains.Host SnapshotHost
		{
			get
			{
				return snapshottedHost.Host;
			}
		}

		private PRIRORA.SolraLor.Address registeredAddress;
		private PRIRORA.SolraLor.NetTable netTable;
		private PRIRORA.SolraLor.Domains.DomainsManager domainsManager;

		public void AddPlugin()
		{
			using (var updater = new DiskStackPaneEditor(snapshottedHost, netTable))
			{
				updater.DisposeQueue();
			}

			UpdateAliases();

			UpdateGrouping();

			using (var dispatcher = new StubEditorPaneEditor(snapshottedHost, domainsManager))
			{
				dispatcher.ListOutline();
			}
		}

		private void UpdateAliases()
		{
			// The snapshot's aliases, plus one alias built from the DeviceID when IsNewAlias is
			// set, go as a single array to SetHostAliases for the registered host ID.
			var aliases = SnapshotHost.Aliases.DeepClones().ToList();
			if (snapshottedHost.IsNewAlias)
			{
				aliases.Add(new PRIRORA.SolraLor.Hosts.Alias(SnapshotHost.DeviceID));
			}

			netTable.SetHostAliases(snapshottedHost.RegisteredHostId, aliases.ToArray());
		}

		private void UpdateGrouping()
		{
			var groupingID = SnapshotHost.GroupingID;
			// A null GroupingID means AssignToGroup is never called.
			if (groupingID != null)
			{
				domainsManager.AssignToGroup(registeredAddress, groupingID);
			}
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// References are cleared only on managed disposal, and the finally block makes
				// sure the base Dispose runs even if clearing throws.
				if (canDisposeManagedResources)
				{
					domainsManager = null;
					netTable = null;
					snapshottedHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
