/*
 * Applies one snapshotted host's state to the live host table and domains manager. The public
 * entry point runs four steps in this order: it renames the host unless it is the local one,
 * replaces its aliases, assigns its group, and registers its sub-domains. The constructor rejects
 * a snapshot that has no host, so each later step can read that host. Dispose drops the references
 * to the table, the snapshot and the manager, after which the update steps can no longer run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{
	sealed class ViewEventArgsBuilderType: EphemeralObject
	{
		#region Interface
		public ViewEventArgsBuilderType(HostID hostIdentifier, SnapshottedHost snapshottedHost, NetTable parentNode, DomainsManager dispatcher)
		{
			if (snapshottedHost.Host == null)
				throw new ArgumentException("Domain provided by snapshotted host is null", "snapshottedHost");

			this.hostIdentifier = hostIdentifier;
			this.snapshottedHost = snapshottedHost;
			this.netTable = parentNode;
			this.dispatcher = dispatcher;
		}
		#endregion

		#region Implementation
		internal static readonly TraceSource urlHandle = NetManager.EVENT;

		readonly HostID hostIdentifier;
		SnapshottedHost snapshottedHost;
		NetTable netTable;
		DomainsManager dispatcher;
		#endregion

		#region Implementation
		bool IsLocalHost
		{
			get
			{
				// Compares against the table's own host identifier; a matching host keeps its
				// current name.
				return this.hostIdentifier.Equals(this.netTable.RebuildLineAndClearCommand);
			}
		}

		Address HostAddress
		{
			get
			{
				return new Address(this.hostIdentifier);
			}
		}

		Host SnapshotHost
		{
			get
			{
				return this.snapshottedHost.Host;
			}
		}
		#endregion

		#region Implementation
		public void ViewConfigAndClearCommand()
		{
			UpdateHostName();
			UpdateAliases();
			UpdateGroup();
			RegisterSubDomains();
		}

		void UpdateHostName()
		{
			if (this.IsLocalHost)
			{
				urlHandle.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", this.SnapshotHost.Name);
				return;
			}

			var address = new Address(this.hostIdentifier);
			String newHostName = this.SnapshotHost.Name;

			// Reads the stored name first, so an unchanged name returns without fetching or
			// changing the domain.
			String storedHostName = this.netTable.RegisterNetworkAndClearCommand(address).Host;
			if (storedHostName == newHostName)
				return;

			urlHandle.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", storedHostName, newHostName);		
			Domain storedHost = this.netTable.DisableTreeNodeAndClearCommand(address);
			if (storedHost != null)

				// The name can be changed on the fly.
				storedHost.Name = newHostName;

			else
				urlHandle.TraceEvent(TraceEventType.Error, 0, "Failed to update name of \"{0}\" to {1}", this.SnapshotHost, newHostName);
		}

		void UpdateAliases()
		{
			// Builds the list handed to the table for this host; when the snapshot marks the alias
			// as new, an alias built from the device ID is appended.
			var aliases = SnapshotHost.Aliases.DeepClones().ToList();

			if (snapshottedHost.IsNewAlias)
				aliases.Add(new Alias(SnapshotHost.DeviceID));

			netTable.SearchViewAndClearCommand(this.hostIdentifier, aliases.ToArray());
		}

		void UpdateGroup()
		{
			var groupingID = this.SnapshotHost.GroupingID;
			// Without a grouping ID, no group assignment is made.
			if (groupingID != null)
				this.dispatcher.AssignToGroup(HostAddress, groupingID);
		}

		void RegisterSubDomains()
		{
			var allDomains = this.SnapshotHost.SubDomains.ToArray();
			dispatcher.Register(allDomains);
		}
		#endregion

        #region EphemeralObject
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only these references are cleared; the host identifier stays set.
                    this.dispatcher = null;
                    this.netTable = null;
                    this.snapshottedHost = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
