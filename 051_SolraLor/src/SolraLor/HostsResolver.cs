/*
 * Restores hosts from a snapshot into the live registry and then applies the snapshot's other
 * contents to their managers. BitmapScopeSymbolSite copies a snapshotted host's name onto the
 * registered host, except for the local host. LineInvokerSymbolSite runs the update for one
 * resolved host in a fixed order: name, aliases, grouping, then domains through
 * NodeStreamSymbolSite. DirectoryEventArgsSymbolSite resolves the snapshot's hosts once when it is
 * built. It hands them to a ConnectionTreeSymbolSite and registers connections, permissions,
 * global tags and labelling systems with the core managers. MenuServiceSymbolSite gives file-sync
 * specifiers a base whose file path cannot be read through the interface.
 */
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using System;
using System.Diagnostics;
using System.Linq;

using Severity = PRIRORA.Severity;
using Domains = PRIRORA.SolraLor.Domains;
using Hosts = PRIRORA.SolraLor.Hosts;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;
using Connections = PRIRORA.SolraLor.Connections;
using Permissions = PRIRORA.SolraLor.Permissions;
using Tagging = PRIRORA.SolraLor.Tagging;
using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    /// <summary>
    /// Writes one host's name from a snapshot onto its registered counterpart; meant to be used
    /// once and disposed, as LineInvokerSymbolSite does.
    /// </summary>
    internal sealed class BitmapScopeSymbolSite : DisposableObject
    {
        /// <summary>
        /// Shares the NetManager session trace source; it is read once, when the type is
        /// initialised.
        /// </summary>
        internal static readonly TraceSource activeContainerAndoptionsCache 
            = NetManager.activeSession;

        private Domains.Host registeredHost;
        private readonly string newName;
        private bool registeredHostIsLocalHost;

        /// <summary>
        /// The new name is captured here, so later changes to the snapshotted host's name are not
        /// picked up.
        /// </summary>
        public BitmapScopeSymbolSite(Snapshotting.SnapshottedHost snapshottedHost, NetTable netTable)
        {
            this.registeredHost = snapshottedHost.RegisteredHost;
            this.newName = snapshottedHost.Host.Name;

            // Decided once at construction by comparing the registered host's HostID with the net
            // table's local id.
            this.RegisteredHostIsLocalHost = this.registeredHost.Address.HostID.Equals(netTable.LocalId);
        }
        private bool RegisteredHostIsLocalHost
        {
            get => this.registeredHostIsLocalHost;
            set => this.registeredHostIsLocalHost = value;
        }

        /// <summary>
        /// The local host keeps its own name; otherwise the name is replaced only when it differs.
        /// </summary>
        public void ClearDialogAndSaveStream()
        {
            if (this.RegisteredHostIsLocalHost)
            {
                activeContainerAndoptionsCache.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", this.newName);
                return;
            }

            var currentName = this.registeredHost.Name;

            // The string == comparison is ordinal, so a change only in letter case still counts as
            // a change and is written.
            if (currentName == newName)
                return;

            activeContainerAndoptionsCache.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", currentName, this.newName);

            this.registeredHost.Name = this.newName;
        }

        /// <summary>
        /// Drops the host reference only on an explicit dispose; base.Dispose runs in finally even
        /// if the clean-up throws.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                    this.registeredHost = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }

    /// <summary>
    /// Applies one resolved snapshotted host to the registry, from the name through to the domains.
    /// </summary>
    internal sealed class LineInvokerSymbolSite : DisposableObject
    {
        internal static readonly TraceSource activeContainerAndoptionsCache =
            NetManager.activeSession;

        private Snapshotting.SnapshottedHost snapshottedHost;
        private Address registeredAddress;
        private NetTable netTable;
        private Domains.DomainsManager domainsManager;

        /// <summary>
        /// Both checks run before any field is set, so a rejected host leaves nothing half-built to
        /// dispose.
        /// </summary>
        public LineInvokerSymbolSite(Snapshotting.SnapshottedHost snapshottedHost, NetTable netTable, Domains.DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
                throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");

            if (!snapshottedHost.IsResolved)
                throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            // The registered address is captured now and later passed to AssignToGroup by
            // UpdateGrouping.
            this.registeredAddress = this.snapshottedHost.RegisteredHost.Address;

            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        private Domains.Host SnapshotHost 
            => snapshottedHost.Host;

        /// <summary>
        /// Each helper object is created and disposed inside its own using block, so it holds its
        /// references only for the duration of that step.
        /// </summary>
        public void LoadDialogAndSaveStream()
        {
            using (var hostNameReplacer = new BitmapScopeSymbolSite(this.snapshottedHost, this.netTable))
                hostNameReplacer.ClearDialogAndSaveStream();

            this.UpdateAliases();
            this.UpdateGrouping();
            
            using (var domainUpdater = new NodeStreamSymbolSite(this.snapshottedHost, this.domainsManager))
                domainUpdater.GenerateTextFileAndSaveStream();
        }

        /// <summary>
        /// Builds the full alias list and replaces the registered host's aliases with it. For
        /// example, two snapshot aliases plus IsNewAlias give three aliases, the third built from
        /// the device ID.
        /// </summary>
        private void UpdateAliases()
        {
            var updatedAliases = 
                this.SnapshotHost
                    .Aliases.DeepClones()
                    .ToList();

            if (this.snapshottedHost.IsNewAlias)
                updatedAliases.Add(
                    new Hosts.Alias(
                        this.SnapshotHost.DeviceID
                    )
                );

            this.netTable.SetHostAliases(
                this.snapshottedHost.RegisteredHostId,
                updatedAliases.ToArray()
            );
        }

        private void UpdateGrouping()
        {
            var groupingID = this.SnapshotHost.GroupingID;

            // A null grouping ID leaves the host's current group assignment untouched.
            if (groupingID != null)
                this.domainsManager.AssignToGroup(this.registeredAddress, groupingID);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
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

    /// <summary>
    /// Base for file-sync specifiers that only set the period and the may-sync-now test.
    /// </summary>
    internal abstract class MenuServiceSymbolSite : Snapshotting.ISpecifiesFileSync
    {
        public abstract TimeSpan Period { get; }
        public abstract bool MaySyncToFileNow { get; }

        string Snapshotting.ISpecifiesFileSync.FilePath
        {
            // Reading the path through the interface always throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        uint Snapshotting.ISpecifiesFileSync.RotatedFileCount
        {
            // Always reports a single rotated file.
            get { return 1; }
        }
    }

    /// <summary>
    /// Applies a whole snapshot: host resolution happens in the constructor, the rest in
    /// DisconnectBitmap and DisposeFunction.
    /// </summary>
    internal class DirectoryEventArgsSymbolSite
    {
        private readonly Snapshot snapshot;
        private readonly Snapshotting.HostsResolver hostsResolver;
        private readonly Snapshotting.SnapshottedHost[] snapshottedHosts;
        private readonly ConnectionTreeSymbolSite hostsUpdater;

        public DirectoryEventArgsSymbolSite(Snapshot snapshot, Snapshotting.HostsResolver hostsResolver)
        {
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            // The resolved array is computed once and shared by the hosts updater and every
            // permission lookup below.
            this.snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            this.hostsUpdater = new ConnectionTreeSymbolSite(this.snapshottedHosts);
        }

        /// <summary>
        /// Hosts are rebuilt first, then connections, permissions, global tags and labelling
        /// systems are registered, all against the core components.
        /// </summary>
        public void DisconnectBitmap()
        {
            this.hostsUpdater.RebuildPath(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            this.RegisterConnections(CoreComponentsImporter.ConnectionsManager);
            this.RegisterPermissions(CoreComponentsImporter.PermissionsManager);
            this.RegisterGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
            this.LoadLabellingSystems(Labelling.LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        /// <summary>
        /// Saves the hosts updater's state against the domains manager and net table, then calls
        /// ChangeMemory on the same domains manager.
        /// </summary>
        public void DisposeFunction()
        {
            this.hostsUpdater.SaveStream(
                CoreComponentsImporter.DomainsManager,
                CoreComponentsImporter.NetTableProvider.NetTable
            );

            this.hostsUpdater.ChangeMemory(CoreComponentsImporter.DomainsManager);
        }

        private void RegisterConnections(Connections.ConnectionsManager connectionsManager)
        {
            connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray());
        }

        private void RegisterPermissions(Permissions.PermissionsManager permissionsManager)
        {
            // Both ends of each permission are mapped from snapshot addresses to registered
            // addresses before an equivalent permission is registered.
            foreach (var p in this.snapshot.Permissions)
            {
                var appliesTo = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, p.AppliesTo);
                var target = this.hostsResolver.GetRegisteredAddress(this.snapshottedHosts, p.Target);

                permissionsManager.Register(p.GetEquivalent(appliesTo, target));
            }
        }

        private void RegisterGlobalTags(Tagging.GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            // A snapshot without global tags skips both registering them and resolving references
            // to them.
            if (this.snapshot.GlobalTags == null)
                return;

            globalTagsRegistry.UncheckAssembly(this.snapshot.GlobalTags);

            // Gathers every GlobalTagReference across all domains, treating a domain with null
            // Tags as having none, and resolves them against the registry lookup.
            Tagging.GlobalTagsExtensions.ResolveReferences(
                globalTagsRegistry.Lookup,
                netTable.AllDomains
                    .SelectMany(s => s.Tags == null ? Enumerable.Empty<Tagging.GlobalTagReference>() : s.Tags.OfType<Tagging.GlobalTagReference>())
            );
        }

        private void LoadLabellingSystems(Labelling.LabellingManager labellingManager, NetTable netTable)
        {
            // Labelling systems load only when the snapshot carries them.
            if (this.snapshot.LabellingSystems == null)
                return;

            labellingManager.LoadSnapshot(this.snapshot.LabellingSystems, netTable);
        }
    }
}
