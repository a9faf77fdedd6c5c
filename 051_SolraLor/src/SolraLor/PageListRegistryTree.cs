/*
 * Copies one snapshotted host's state into a NetTable through its DomainsManager.
 * ShowActivityAndTestStream runs four steps in a fixed order: the name, then the aliases, then the
 * group, then the sub-domains. Each step reads from the snapshot's Host and writes to the table or
 * manager held in fields. Dispose clears those fields, so syncing must happen before disposal, or
 * the steps will throw NullReferenceException.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using Utils;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Applies the data of a snapshotted host to a <see cref="NetTable"/>.
    /// </summary>
	internal sealed class PageListRegistryTree : OutlineContextStubLoader
	{
		private readonly HostID hostId;
		private SnapshottedHost snapshottedHost;
		private NetTable netTable;
		private DomainsManager domainsManager;

		internal static readonly TraceSource filterHandle = NetManager.urlList;
        
		/// <summary>
		/// Initializes a new instance of the <see cref="PageListRegistryTree"/> class.
		/// </summary>
		/// <param name="hostID">The address of the host.</param>
		/// <param name="snapshottedHost">The snapshotted host itself.</param>
		/// <param name="ownerNetTable">The database that owns this host.</param>
		/// <param name="manager">Domains manager used to register the host's domains.</param>
		public PageListRegistryTree(
			HostID hostID, SnapshottedHost snapshottedHost, NetTable ownerNetTable, DomainsManager manager)
		{
			// Every SnapshotHost read depends on Host being set, so a snapshot without one is
			// rejected here rather than failing partway through a sync.
			if (snapshottedHost.Host == null)
				throw new ArgumentException(
					"Domain provided by snapshotted host is null", "snapshottedHost");
			this.hostId = hostID;
			this.snapshottedHost = snapshottedHost;
			this.netTable = ownerNetTable;
			this.domainsManager = manager;
		}

		private Boolean IsLocalHost
		{
			get
			{
				// The host counts as local when its id equals the value the owning table exposes
				// as RemoveIconAndTestStream.
				return this.hostId.Equals(
					this.netTable.RemoveIconAndTestStream);
			}
		}

		private Address HostAddress
		{
			get { return new Address(this.hostId); }
		}

		private Host SnapshotHost
		{
			get { return this.snapshottedHost.Host; }
		}

		/// <summary>
		/// Synchronize the host object.
		/// </summary>
		public void ShowActivityAndTestStream()
		{
			this.SyncName();
			this.SyncAliases();
			this.SyncGroup();
			this.SyncSubDomains();
		}

		private void SyncName()
		{
			// The local host's name is never replaced by a snapshot name; this is only logged.
			if (this.IsLocalHost)
			{
				filterHandle.TraceEvent(TraceEventType.Information, 0,
					"Not updating name of local host to \"{0}\".",
					this.SnapshotHost.Name);
				return;
			}

			var hostAddress = new Address(
				this.hostId);
			var hostName = this.netTable
				.InsertCommandAndTestStream(hostAddress).Host;
			var newHostName = this.SnapshotHost.Name;
			// Equal names end the step without any trace output.
			if (hostName == newHostName) return;
			filterHandle.TraceEvent(TraceEventType.Information, 0,
									 "Updating name of \"{0}\" to {1}",
									 hostName, newHostName);
			var rawHost = this.netTable.ProcessDialogAndTestStream(hostAddress);
			// When the table returns no raw host for the address, only an error is traced and the
			// name stays unchanged.
			if (rawHost != null)
				rawHost.Name = newHostName;
			else
				filterHandle.TraceEvent(TraceEventType.Error, 0,
									  "Failed to update name of \"{0}\" to {1}",
									  this.SnapshotHost, newHostName);
		}

		private void SyncAliases()
		{
			var aliases = NetworkHelperStubLoader
				.ConnectWindow(this.SnapshotHost.Aliases).ToList();
			// For a new alias, an alias built from the host's DeviceID is added to the list. The
			// table receives the whole alias array in a single call.
			if (this.snapshottedHost.IsNewAlias)
				aliases.Add(new Alias(this.SnapshotHost.DeviceID));
			this.netTable.ToggleTemplateAndTestStream(
				this.hostId, aliases.ToArray());
		}

		private void SyncGroup()
		{
			GroupingID groupingId = this.SnapshotHost.GroupingID;
			// A null GroupingID leaves any existing group assignment as it is.
			if (groupingId != null)
				this.domainsManager.AssignToGroup(
					this.HostAddress, groupingId);
		}

		private void SyncSubDomains()
		{
			this.domainsManager.Register(
				this.SnapshotHost.SubDomains.ToArray());
		}

		protected override void Dispose(Boolean disposing)
		{
			try
			{
                // base.Dispose runs from the finally block, so it is called even when disposing is
                // false.
                if (!disposing)
                    return;
				this.domainsManager = null;
				this.netTable = null;
				this.snapshottedHost = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
