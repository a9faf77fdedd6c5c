using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Updates a remote host from a snapshotted host.
	/// </summary>
	internal sealed class MenuService : DisposableObject
	{
		/// <summary>
		/// Handles trace output for this class.
		/// </summary>
		internal static readonly TraceSource childSession = NetManager.windowID;

		/// <summary>
		/// The snapshotted host, which contains the host to use to update the registered host.
		/// </summary>
		private SnapshottedHost snapshottedHost;

		/// <summary>
		/// The address of the registered host.
		/// </summary>
		private Address registeredAddress;

		/// <summary>
		/// The network table.
		/// </summary>
		private NetTable netTable;

		/// <summary>
		/// The domains manager.
		/// </summary>
		private DomainsManager domainsManager;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="snapshottedHost">
		/// The snapshotted host.
		/// </param>
		/// <param name="netTable">
		/// The network table.
		/// </param>
		/// <param name="domainsManager">
		/// The domains manager.
		/// </param>
		public MenuService(
			SnapshottedHost snapshottedHost,
			NetTable netTable,
			DomainsManager domainsManager)
		{
			// Both checks run before any field is set, so a rejected host leaves no partly built
			// object.
			if (snapshottedHost.Host == null)
			{
				throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
			}

			if (!snapshottedHost.IsResolved)
			{
				throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
			}

			this.snapshottedHost = snapshottedHost;
			this.registeredAddress = this.snapshottedHost.RegisteredHost.Address;
			this.netTable = netTable;
			this.domainsManager = domainsManager;
		}

		/// <summary>
		/// Gets the host to use to update the registered host.
		/// </summary>
		private Host UpdateHost
		{
			get
			{
				return this.snapshottedHost.Host;
			}
		}

		/// <summary>
		/// Updates the registered host.
		/// </summary>
		public void DeployActivator()
		{
			// Order: the name is updated first, then aliases and grouping, and the domain matching
			// runs last.
			using (AssemblyOptions alterRegisteredHostWithLoadedDomains = new AssemblyOptions(this.snapshottedHost, this.netTable))
			{
				alterRegisteredHostWithLoadedDomains.SplitConfig();
			}

			this.UpdateHostAliases();
			this.UpdateHostGrouping();

			using (ContextQueue matchLocalDomainsInSnapshotToExisting = new ContextQueue(this.snapshottedHost, this.domainsManager))
			{
				matchLocalDomainsInSnapshotToExisting.CheckSelection();
			}
		}

		/// <summary>
		/// Update host aliases.
		/// </summary>
		private void UpdateHostAliases()
		{
			// Get a deep copy of the host host aliases, so that we don't modify the object returned
			// by the getter which would modify the actual host object directly, because C# objects
			// are compound and accessing members via accessors is just access via reference.
			//
			// We totally override and forcibly sync the registered host aliases to only be those in
			// the snapshotted host.
			var aliases = this.UpdateHost.Aliases.DeepClones().ToList();
			// Adds the device ID as an extra alias when the snapshotted host flags it as new.
			if (this.snapshottedHost.IsNewAlias)
			{
				aliases.Add(new PRIRORA.SolraLor.Hosts.Alias(this.UpdateHost.DeviceID));
			}

			// Replaces the whole alias set, so aliases on the registered host that are absent from
			// the snapshot are removed.
			this.netTable.SetHostAliases(this.snapshottedHost.RegisteredHostId, aliases.ToArray());
		}

		/// <summary>
		/// Updates the host grouping.
		/// </summary>
		private void UpdateHostGrouping()
		{
			// Update the host group.
			var groupID = this.UpdateHost.GroupingID;
			// A null grouping leaves the current group as is rather than clearing it.
			if (groupID != null)
			{
				this.domainsManager.AssignToGroup(this.registeredAddress, groupID);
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
					this.domainsManager = null;
					this.netTable = null;
					this.snapshottedHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
