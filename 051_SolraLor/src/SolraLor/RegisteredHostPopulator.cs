using System;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Class used by <see cref="HostUpdater"/> to populate the registered host specified by a snapshotted host.
	/// </summary>
	internal sealed class RegisteredHostPopulator : DisposableObject
	{
		#region Class Data

		private SnapshottedHost SnapshottedHost;
		private Address HostAddress;
		private NetTable NetTable;
		private DomainsManager DomainsManager;
		internal static readonly TraceSource trace = NetManager.currentKeywords;

		#endregion

		#region Construction

		/// <summary>
		/// Initialises a new <see cref="RegisteredHostPopulator"/> instance.
		/// </summary>
		/// <param name="snapshottedHost">The snapshotted host.</param>
		/// <param name="netTable">Instance of <see cref="NetTable"/>.</param>
		/// <param name="domainsManager">Instance of <see cref="DomainsManager"/>.</param>
		/// <exception cref="ArgumentException"><paramref name="snapshottedHost"/>.<see cref="SnapshottedHost.Host"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">The ID of <paramref name="snapshottedHost"/> has not been resolved.</exception>
		public RegisteredHostPopulator([NotNull] SnapshottedHost snapshottedHost, [NotNull] NetTable netTable, [NotNull] DomainsManager domainsManager)
		{
			// Both checks come before any field is set, so a rejected snapshot leaves no
			// half-built instance.
			if (snapshottedHost.Host == null)
				throw new ArgumentException("Host provided by snapshotted host is null", nameof(snapshottedHost));
			if (!snapshottedHost.IsResolved)
				throw new ArgumentException("Host ID has not been resolved", nameof(snapshottedHost));

			this.SnapshottedHost = snapshottedHost;
			// Address is captured now because SnapshottedHost is cleared on disposal.
			this.HostAddress = this.SnapshottedHost.RegisteredHost.Address;
			this.NetTable = netTable;
			this.DomainsManager = domainsManager;
		}

		#endregion

		#region Properties

		private Host Host => this.SnapshottedHost.Host;

		#endregion

		#region Methods

		/// <summary>
		/// Populates the registered host according to instance data.
		/// </summary>
		public void Populate()
		{
			// Fix the host name of the registered host:
			using (var synchroniser = new RegisteredHostNameSynchroniser(this.SnapshottedHost, this.NetTable))
				synchroniser.Execute();

			// Put the aliases in, including auto-aliases:
			this.PopulateAliases();

			// Assign the host to its group, if any:
			this.PopulateGroup();

			using (var editor = new ComponentEditor(this.SnapshottedHost, this.DomainsManager))
				editor.FormatForm();
		}

		private void PopulateAliases()
		{
			// Aliases are deep-copied so the table never shares alias objects with the snapshot.
			var aliasHostAddresses = this.Host.Aliases.DeepClones<Alias>().ToList();		// Deep copy.
			// A new alias adds the host's own DeviceID as an extra alias, on top of those in the
			// snapshot.
			if (this.SnapshottedHost.IsNewAlias)
				aliasHostAddresses.Add(new Alias(this.Host.DeviceID));

			// Synchronise aliases:
			this.NetTable.SetHostAliases(this.SnapshottedHost.RegisteredHostId, aliasHostAddresses.ToArray());
		}

		private void PopulateGroup()
		{
			var groupingID = this.Host.GroupingID;
			// A null grouping ID means the host has no group, so group membership is left
			// unchanged.
			if (groupingID == null)
				return;

			// Copy host to target group:
			this.DomainsManager.AssignToGroup(this.HostAddress, groupingID);
		}
		#endregion

		#region Disposal

		/// <summary>
		/// Releases managed resources.
		/// </summary>
		/// <param name="canDisposeManagedResources">If <c>true</c>, managed resources can be disposed.  If <c>false</c>, managed resources
		/// should not be accessed as they may have already been disposed.</param>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					this.DomainsManager = null;
					this.NetTable = null;
					this.SnapshottedHost = null;
				}
			}
			finally { base.Dispose(canDisposeManagedResources); }
		}
		#endregion
	}
}
