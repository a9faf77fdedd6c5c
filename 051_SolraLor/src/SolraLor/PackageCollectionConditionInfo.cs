using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib.Composition;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Object that can load a snapshotted host into SolraLor.
	/// </summary>
	internal sealed class PackageCollectionConditionInfo : EphemeralObject
	{
		#region Fields

		/// <summary>
		/// The <see cref="TraceSource"/> for this class.
		/// </summary>
		internal static readonly TraceSource urlInitialized = NetManager.activeManager;

		/// <summary>
		/// Snapshotted host to load.
		/// </summary>
		private SnapshottedHost snapshottedHost;

		/// <summary>
		/// Address of the registered host.
		/// </summary>
		private readonly Address hostAddress;

		/// <summary>
		/// Net table to which to register aliases.
		/// </summary>
		private NetTable netTable;

		/// <summary>
		/// Domains manager to which to push grouping and domains.
		/// </summary>
		private DomainsManager domainsManager;

		#endregion

		#region Constructors

		/// <summary>
		/// The snapshotted host must carry a Host and be resolved, because RegisteredHost.Address
		/// and RegisteredHostId are read here and in the later steps.
		/// </summary>
		public PackageCollectionConditionInfo(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
		{
			// Validate snapshotted host
			if (snapshottedHost.Host == null)
				throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
			if (snapshottedHost.IsResolved == false)
				throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");

			// Save stuff
			this.snapshottedHost = snapshottedHost;
			hostAddress = this.snapshottedHost.RegisteredHost.Address;
			this.netTable = netTable;
			this.domainsManager = domainsManager;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Host to which to act.
		/// </summary>
		private Host HostToLoad { get { return snapshottedHost.Host; } }

		#endregion

		#region API

		/// <summary>
		/// The order is name first, then aliases, then grouping, then domains. Each step works on
		/// the same registered host, identified by its address and ID.
		/// </summary>
		public void ShowRegistryAndDisconnectNetwork()
		{
			// Update anything in the host
			using(var hostUpdater = new ClientTableConditionInfo(snapshottedHost, netTable))
				hostUpdater.AddActivityAndDisconnectNetwork();

			// Push aliases to network
			RegisterAliases();

			// Push grouping to domains manager
			RegisterGrouping();

			// Create any domains
			using(var domainsModifier = new StreamSetConditionInfo(snapshottedHost, domainsManager))
				domainsModifier.JoinActivatorAndDisconnectNetwork();
		}

		/// <summary>
		/// Handles register of aliases as recovered from snapshot.
		/// </summary>
		private void RegisterAliases()
		{
			// Clone aliases from host and add device ID alias if required
			var aliases = HostToLoad.Aliases.DeepClones().ToList();
			// Adds an alias built from the device ID only when the snapshotted host marks it as
			// new, so the same alias is not registered twice.
			if (snapshottedHost.IsNewAlias)
				aliases.Add(new Alias(HostToLoad.DeviceID));

			netTable.DetachVectorAndDisconnectNetwork(snapshottedHost.RegisteredHostId, aliases.ToArray());
		}

		/// <summary>
		/// Handles re-creation of group membership.
		/// </summary>
		private void RegisterGrouping()
		{
			// Assign host to its group, if any
			GroupingID groupingId = HostToLoad.GroupingID;
			// A host with no GroupingID is left unchanged and is not removed from any group it
			// already has.
			if (groupingId != null)
			{
				domainsManager.AssignToGroup(hostAddress, groupingId);
			}
		}

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing == false)
					return;

				domainsManager = null;
				netTable = null;
				snapshottedHost = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
	}
}
