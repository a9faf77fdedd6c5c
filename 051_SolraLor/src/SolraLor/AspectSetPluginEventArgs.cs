/*
 * Applies one resolved snapshotted host's data onto its registered host. The constructor rejects a
 * snapshot whose Host is null or not resolved. RemoveAspect then runs four steps in turn: it
 * passes the name to ControlInvokerPluginEventArgs, writes aliases into the net table, assigns the
 * grouping through the domains manager, and finishes with GroupDesignerPluginEventArgs.ReduceView.
 * Each helper is disposed before the next step runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Domains.TreeConstruction;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class AspectSetPluginEventArgs : DisposableObject
	{
		internal static readonly TraceSource activeUri = NetManager.captionSet;

		private SnapshottedHost snapshottedHost;

		private Address registeredAddress;

		private NetTable netTable;

		private DomainsManager domainsManager;

		private Host SnapshotHost
		{
			get
			{
				return snapshottedHost.Host;
			}
		}

		public AspectSetPluginEventArgs(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
		{
			if (snapshottedHost.Host == null)
			{
				throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
			}
			if (!snapshottedHost.IsResolved)
			{
				throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
			}
			this.snapshottedHost = snapshottedHost;
			// Captured once at construction; UpdateGrouping uses this cached address instead of
			// reading the registered host again.
			registeredAddress = this.snapshottedHost.RegisteredHost.Address;
			this.netTable = netTable;
			this.domainsManager = domainsManager;
		}

		public void RemoveAspect()
		{
			using (ControlInvokerPluginEventArgs controlInvokerPluginEventArgs = new ControlInvokerPluginEventArgs(snapshottedHost, netTable))
			{
				controlInvokerPluginEventArgs.RegisterPartition();
			}
			UpdateAliases();
			UpdateGrouping();
			using (GroupDesignerPluginEventArgs groupDesignerPluginEventArgs = new GroupDesignerPluginEventArgs(snapshottedHost, domainsManager))
			{
				groupDesignerPluginEventArgs.ReduceView();
			}
		}

		private void UpdateAliases()
		{
			List<Alias> list = SnapshotHost.Aliases.DeepClones().ToList();
			// When IsNewAlias is set, an alias built from the snapshot host's DeviceID is
			// appended. The registered host then ends up with the snapshot's aliases plus that
			// one.
			if (snapshottedHost.IsNewAlias)
			{
				list.Add(new Alias(SnapshotHost.DeviceID));
			}
			// The whole alias list for the registered host ID is set in one call.
			netTable.SetHostAliases(snapshottedHost.RegisteredHostId, list.ToArray());
		}

		private void UpdateGrouping()
		{
			PRIRORA.SolraLor.Groups.GroupingID groupingID = SnapshotHost.GroupingID;
			// A null grouping leaves the registered address's current group assignment untouched.
			if (groupingID != null)
			{
				domainsManager.AssignToGroup(registeredAddress, groupingID);
			}
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// References are cleared only on explicit disposal. The base Dispose runs in
				// finally even if clearing throws.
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
