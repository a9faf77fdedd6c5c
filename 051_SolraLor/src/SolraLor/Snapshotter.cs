/*
 * MenuItemCollection pushes a snapshot into the core components. Its constructor resolves the
 * snapshot's hosts once, and PrintEditor then restores domains and the net table through
 * AspectContext, followed by connections, permissions and global tags. PublishXmlFile is a
 * separate path that also works through AspectContext. Snapshotter is a shared exported part that
 * updates registered hosts from snapshotted hosts. The local host receives only the domains its
 * specifier nominates. Any other host is updated through MemoryFactory, and only when its
 * classification matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	class MenuItemCollection
	{
		[NotNull]
		readonly Snapshot snapshot;
		[NotNull]
		readonly HostsResolver hostsResolver;
		[NotNull]
		readonly SnapshottedHost[] resolvedSnapshottedHostArray;
		[NotNull]
		readonly AspectContext comparer;

		public MenuItemCollection([NotNull] Snapshot snapshot, [NotNull] HostsResolver hostsResolver)
		{
			this.snapshot = snapshot;
			this.hostsResolver = hostsResolver;
			// Resolved once; the same array feeds AspectContext and the permission address
			// lookups.
			resolvedSnapshottedHostArray = hostsResolver.ResolveHostsInSnapshot(snapshot);
			comparer = new AspectContext(resolvedSnapshottedHostArray);
		}

		public void PrintEditor(Snapshotter snapshotter)
		{
			// AspectContext runs first, before connections, permissions and tags are registered.
			comparer.QuoteSolution(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);

			LoadRegistry(CoreComponentsImporter.ConnectionsManager);
			UpdateFile(CoreComponentsImporter.PermissionsManager);
			AllocateDevice(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
		}

		public void PublishXmlFile(Snapshotter snapshotter)
		{
			comparer.JoinPlugin(snapshotter, CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
			
			comparer.AddWindow(CoreComponentsImporter.DomainsManager);
		}

		void LoadRegistry([NotNull] ConnectionsManager connectionsManager)
		{
			connectionsManager.Register(snapshot.NetTable.Connections.ToArray());
		}

		void UpdateFile([NotNull] PermissionsManager permissionsManager)
		{
			// Both ends of each permission are mapped to registered addresses through the resolved
			// hosts before the equivalent permission is registered.
			foreach (var snapshotPermission in snapshot.Permissions)
			{
				var appliesToAddress = hostsResolver.GetRegisteredAddress(resolvedSnapshottedHostArray, snapshotPermission.AppliesTo);
				var targetAddress = hostsResolver.GetRegisteredAddress(resolvedSnapshottedHostArray, snapshotPermission.Target);
				permissionsManager.Register(snapshotPermission.GetEquivalent(appliesToAddress, targetAddress));
			}
		}

		void AllocateDevice([NotNull] GlobalTagsRegistry globalTagsRegistry, [NotNull] NetTable resolveReferences)
		{
			// The global tags are registered before references are resolved, so domain tag
			// references can find local instances; domains with null tags contribute nothing.
			if (snapshot.GlobalTags == null)
				return;
			globalTagsRegistry.AllocateDevice(snapshot.GlobalTags);

			// Update references in domain tags to point to local instances of global tags, if such exist now...
			globalTagsRegistry.Lookup.ResolveReferences(resolveReferences.AllDomains.SelectMany(d => d.Tags == null ? Enumerable.Empty<GlobalTagReference>() : d.Tags.OfType<GlobalTagReference>()));
		}
	}

	/// <summary>
	/// With a shared creation policy, the composition container hands out a single instance.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	sealed class Snapshotter
	{
		[NotNull]
		internal static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        [NotNull]
        NetTable NetTable
        {
            get { return CoreComponentsImporter.NetTableProvider.NetTable; }
        }

        [CanBeNull]
        ISpecifiesSnapshotLoadOfLocalHost SnapshotLoadOfLocalHostSpecifier
        {
            // When this is null, the local host gets no snapshot data restored.
            get { return PRIRORA.SolraLor.Snapshotting.SnapshotLoadOfLocalHostSpecifier.Instance; }
        }


        [NotNull]
        DomainsManager DomainsManager
		{
			get { return CoreComponentsImporter.DomainsManager; }
		}

        /// <summary>
        /// Hosts are asserted to be resolved and are then updated one at a time, in the order
        /// given.
        /// </summary>
        public void PrintEditor([NotNull][ItemNotNull] IEnumerable<SnapshottedHost> resolvedSnapshottedHostArray)
        {
            PriroraAssert.Assert(resolvedSnapshottedHostArray != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(resolvedSnapshottedHostArray, h => h.IsResolved));

            foreach (var snapshottedHost in resolvedSnapshottedHostArray)
        	{
        		UpdateToSnapshot(snapshottedHost);
        	}
        }

		/// <summary>
		/// The local host takes the ExtractActivator path and stops there. Any other host must pass
		/// the classification check before MemoryFactory applies it.
		/// </summary>
		void UpdateToSnapshot([NotNull] SnapshottedHost snapshottedHost)
		{
			PriroraAssert.Assert(snapshottedHost != null);
			PriroraAssert.Assert(snapshottedHost.IsResolved);

			var snapshotHost = snapshottedHost.RegisteredHost;

			if (UpdateQueue(snapshotHost.Address.HostID))
            {
                ExtractActivator(snapshottedHost);
                return;
            }

            if (!AllocateDevice(snapshotHost, snapshottedHost))
                return;

            using (var updater = new MemoryFactory(snapshottedHost, NetTable, DomainsManager))
			{
				updater.SaveDevice();
			}

			traceSource.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
		}

        void ExtractActivator([NotNull] SnapshottedHost snapshottedHost)
        {
            var snapshotHost = snapshottedHost.Host;

            if (SnapshotLoadOfLocalHostSpecifier == null)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                    snapshottedHost);
                return;
            }

            // A null or empty result only logs a message; otherwise the nominated domains are
            // deep-cloned, so the snapshot's own objects are never registered.
            var snapshotDomains = SnapshotLoadOfLocalHostSpecifier.GetSubDomainsToLoadFromSnapshot(snapshotHost);

            if (snapshotDomains == null || snapshotDomains.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                    snapshottedHost);
            }
            else
            {
                // Clone all nominated domains and register them...
                var domains = snapshotDomains.DeepClones().ToArray();
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.", snapshottedHost, domains.Length);
                // Domains the manager returns as not set are logged as an error; nothing is
                // retried.
                var notSetSubDomains = DomainsManager.Register(domains);
                if (notSetSubDomains.Count > 0)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                        "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                        snapshottedHost,
                        notSetSubDomains.AsString(true, false, " "));
                }
            }
        }

        bool UpdateQueue([NotNull] HostID snapshotHostId)
		{
			// True only when the snapshot host's ID equals the net table's local ID.
			return snapshotHostId == NetTable.LocalId;
		}

		/// <summary>
		/// The first argument is the registered host at the call site. If its classification
		/// differs from the snapshot host's, the mismatch is logged and false is returned, which
		/// skips the update.
		/// </summary>
		bool AllocateDevice([NotNull] Host snapshotHost, [NotNull] SnapshottedHost snapshottedHost)
		{
			PriroraAssert.Assert(snapshottedHost != null);

			var registeredClassification = snapshotHost.Classification;
			var snapshotClassification = snapshottedHost.Host.Classification;
		    if (registeredClassification.Equals(snapshotClassification))
		        return true;

		    traceSource.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", snapshotClassification, registeredClassification);
		    return false;
		}
	}
}
