/*
 * Applies one resolved snapshotted host to its registered host in a fixed order. First
 * XmlFileProvider updates the name, then the aliases go into the net table, then the host is
 * assigned to its group in the domains manager, and finally QueueSerializer.Unregister runs. The
 * constructor rejects a host that is null or unresolved.
 */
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
	sealed class MemoryFactory
        : DisposableObject
    {
		static readonly TraceSource traceSource = NetManager.captionList;
	    [CanBeNull] SnapshottedHost snapshottedHost;
		[CanBeNull] Address registeredHostAddress;
		[CanBeNull] NetTable netTable;
		[CanBeNull] DomainsManager domainsManager;

		public MemoryFactory([NotNull] SnapshottedHost hostToUpdate, [NotNull] NetTable netTable, [NotNull] DomainsManager domainsManager)
		{
			if (hostToUpdate.Host == null)
				throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
			if (!hostToUpdate.IsResolved)
				throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");

			snapshottedHost = hostToUpdate;
			// The address is captured at construction; Dispose does not clear it.
			registeredHostAddress = snapshottedHost.RegisteredHost.Address;
			this.netTable = netTable;
			this.domainsManager = domainsManager;
		}

		[CanBeNull]
		Host Host
		{
			get { return snapshottedHost.Host; }
		}

		/// <summary>
		/// SaveDevice must be called before disposal, because Dispose nulls the fields it reads.
		/// </summary>
		public void SaveDevice()
		{
			using (var renamer = new XmlFileProvider(snapshottedHost, netTable))
			{
				renamer.RemoveConnection();
			}
			UpdateClient();
			UpdateXml();
			using (var serializer = new QueueSerializer(snapshottedHost, domainsManager))
			{
				serializer.Unregister();
			}
		}

		void UpdateClient()
		{
			// The snapshot's aliases are deep-cloned so the net table does not share them; when
			// IsNewAlias is set, an alias for DeviceID is appended.
			var currentAliases = Host.Aliases.DeepClones().ToList();
			if (snapshottedHost.IsNewAlias)
			{
				currentAliases.Add(new Alias(Host.DeviceID));
			}
			netTable.SetHostAliases(snapshottedHost.RegisteredHostId, currentAliases.ToArray());
		}

		void UpdateXml()
		{
			var hostGroupID = Host.GroupingID;
			// A host with no GroupingID is not assigned to any group.
			if (hostGroupID != null)
				// registeredHostAddress may be null if this is a newly-encountered address, but we don't need to do much for that anymore.
				domainsManager.AssignToGroup(registeredHostAddress, hostGroupID);
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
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
