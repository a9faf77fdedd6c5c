using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// Wrapper class encompassing handling of net manager snapshot syncing to a sequenced series of files.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    sealed class SelectionTypeMemoryResolver
    {
        /// <summary>
        /// Trace source used by this type.
        /// </summary>
        static readonly TraceSource trace = new SeverityTraceSource($"{nameof(SolraLor)}.Snapshotting.FileSync", SourceLevels.Information);

        /// <summary>
        /// Thread synchronization object.
        /// </summary>
        readonly object syncRoot = new object();

        /// <summary>
        /// Specifier of settings.
        /// </summary>
        readonly ISpecifiesFileSync specifier;

        /// <summary>
        /// Snapshotter used to obtain and load snapshots.
        /// </summary>
        readonly Snapshotter snapshotter;

        /// <summary>
        /// Rotated file session instance.
        /// </summary>
        readonly FileRotator fileRotator;

        /// <summary>
        /// Returns <see cref="FileRotator"/> that this instance uses to interface with a sequenced series of files.
        /// </summary>
        public FileRotator ViewPartition => fileRotator;

        /// <summary>
        /// Timer interval.
        /// </summary>
        readonly TimeSpan period;

        /// <summary>
        /// Whether this instance is enabled.
        /// </summary>
        readonly bool isEnabled;

        /// <summary>
        /// Returns whether this instance is enabled.
        /// </summary>
        public bool FindCommand => isEnabled;

        /// <summary>
        /// Timer used to drive periodic saving of current SolraLor snapshot to file.
        /// </summary>
        Timer timer;

        /// <summary>
        /// UCID of snapshot that was last saved to file.
        /// </summary>
        ulong? lastSavedUcid;

        /// <summary>
        /// Whether initial snapshot has been loaded from file.
        /// </summary>
        bool hasLoadedInitialSnapshot;

        /// <summary>
        /// Whether initial snapshot has been loaded from file.
        /// </summary>
        public bool HasLoadedInitialSnapshot
        {
            get { return hasLoadedInitialSnapshot; }
            private set { hasLoadedInitialSnapshot = value; }
        }

        /// <summary>
        /// Whether pre-configuring has been loaded from snapshot in file.
        /// </summary>
        bool hasPreconfiguredFromSnapshot;

        /// <summary>
        /// Whether pre-configuring has been loaded from snapshot in file.
        /// </summary>
        public bool HasPreconfiguredFromSnapshot
        {
            get { return hasPreconfiguredFromSnapshot; }
            private set { hasPreconfiguredFromSnapshot = value; }
        }

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        [ImportingConstructor]
        SelectionTypeMemoryResolver([Import(AllowDefault = true)] ISpecifiesFileSync fileSyncSpecifier, Snapshotter snapshotter)
        {
            // With no specifier the instance stays disabled: every other field is left null or
            // default, and CheckAddin and JoinMemory return false straight away through
            // FindCommand.
            if (fileSyncSpecifier == null)
            {
                return;
            }
            isEnabled = true;

            specifier = fileSyncSpecifier;
            this.snapshotter = snapshotter;
            fileRotator =
                new FileRotator(new ActivatorSettingsMemoryResolver(fileSyncSpecifier.FilePath),
                                fileSyncSpecifier.RotatedFileCount, trace);
            // Picks up the sequence numbers of files already on disk before any read or write, so
            // the first save continues that sequence rather than restarting it.
            fileRotator.InitialiseFromExistingSequenceNumbers<Snapshot>(CommandDictionaryMemoryResolver.CopyResource);
            // Period is only read here; a later change on the specifier does not alter the timer
            // interval.
            period = fileSyncSpecifier.Period;
        }

        /// <summary>
        /// Attempts to load initial snapshot from file and, where appropriate, starts syncing to file.
        /// </summary>
        /// <returns>
        /// <c>true</c> after loading or when there were no files to read; otherwise <c>false</c>.
        /// </returns>
        public bool CheckAddin()
        {
            if (!FindCommand)
            {
                return false;
            }

            // Loading happens at most once; a second call logs a warning and does not start a
            // second sync routine.
            if (HasLoadedInitialSnapshot)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(TraceEventType.Information, 0, $"Loading initial {nameof(SolraLor)} snapshot from file.");

            Snapshot snapshot;
            ulong ucid;
            string filePath;
            using (var op = new RotatedFileReadOperation<Snapshot>(CommandDictionaryMemoryResolver.CopyResource) {TraceSource = trace})
            {
                // A null snapshot with a ucid of zero means no file existed; a null snapshot with
                // a non-zero ucid means files existed but none could be read. The branches below
                // depend on this difference.
                snapshot = fileRotator.ReadFromRotatedFile(op, out ucid);
                filePath = op.FilePath;
            }
            if (snapshot != null)
            {
                // Returns before StartSyncToFile, so a snapshot that fails to load is never
                // overwritten by a periodic save.
                if (!snapshotter.LoadSnapshot(snapshot, ucid))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                                     $@"Failed to load initial {nameof(SolraLor)} snapshot read from ""{filePath}"".");
                    return false;
                }
                HasLoadedInitialSnapshot = true;
            }
            else if (ucid == 0UL)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                                 $"No files available for initial {nameof(SolraLor)} snapshot load.");
            }
            else
            {
                // Unreadable files block syncing, so the current state does not rotate over them.
                trace.TraceEvent(TraceEventType.Error, 0,
                                 $"Failed to obtain any valid {nameof(SolraLor)} snapshot from file {filePath ?? "<none>"}; sync-to-file routine will not be started.");
                return false;
            }

            StartSyncToFile();

            // True both after loading and when there were no files to read.
            return true;
        }


        /// <summary>
        /// Attempts to load pre-loaded snapshot from file.
        /// </summary>
        /// <returns>
        /// Whether pre-configuration succeeded or no file was available.
        /// </returns>
        public bool JoinMemory()
        {
            // Unlike CheckAddin, this method never starts the sync timer.
            if (!FindCommand)
            {
                return false;
            }

            // Pre-configuration happens at most once per instance, and the flag is tracked apart
            // from HasLoadedInitialSnapshot.
            if (HasPreconfiguredFromSnapshot)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(TraceEventType.Information, 0,
                             $"Pre-configuring from {nameof(SolraLor)} snapshot.");

            Snapshot snapshot;
            ulong ucid;
            string filePath;
            using (var op = new RotatedFileReadOperation<Snapshot>(CommandDictionaryMemoryResolver.CopyResource) { TraceSource = trace })
            {
                snapshot = fileRotator.ReadFromRotatedFile(op, out ucid);
                filePath = op.FilePath;
            }
            if (snapshot != null)
            {
                // The ucid read from file is not handed to the snapshotter here, unlike in
                // LoadSnapshot.
                if (!snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                                     $@"Failed to load initial {nameof(SolraLor)} snapshot read from ""{filePath}"".");
                    return false;
                }
                HasPreconfiguredFromSnapshot = true;
            }
            else if (ucid == 0UL)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                                 $"No files available for initial {nameof(SolraLor)} snapshot load.");
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                                 $"Failed to obtain any valid {nameof(SolraLor)} snapshot from file {filePath ?? "<none>"}; sync-to-file routine will not be started.");
                return false;
            }

            // True covers both a successful pre-configuration and the case of no file at all. Only
            // a read or pre-configuration failure, or a repeat call, returns false.
            return true;
        }

        /// <summary>
        /// Starts synchronisation to file.
        /// </summary>
        void StartSyncToFile()
        {
            // Guards against a second timer, which would run saves at the same time.
            if (timer != null)
            {
                return;
            }

            trace.TraceEvent(TraceEventType.Information, 0,
                             $"Starting {nameof(SolraLor)} snapshot sync timer with duration {period}.");                
            // Starts as a one-shot timer with an infinite period. OnTimer re-arms it after each
            // run, so a slow save never overlaps the next one.
            timer = new Timer(OnTimer, null, period, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Saves current snapshot to file if the specifier allows it and the snapshot has changed
        /// since it was last saved.
        /// </summary>
        void SaveCurrentSnapshotToFile()
        {
            // Checked outside the lock, so a refused sync never blocks DisposeSelection.
            if (!specifier.MaySyncToFileNow)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0,
                                 $"Specifier indicates that {nameof(SolraLor)} snapshot may not be synced to file now.");
                return;
            }

            lock (syncRoot)
            {
                ulong ucid;
                // The argument 1000 is passed as given. A null result is only logged, and the code
                // carries on with the write using that null snapshot and the returned ucid.
                var snapshot = snapshotter.GetCurrentSnapshot(out ucid, 1000);
                if (snapshot == null)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                                     $@"{nameof(SolraLor)} snapshot is locked-down; sync-to-file can not be undertaken.");
                    // NOT return;
                }

                // Skips the write when the ucid equals the one last saved, so an unchanged state
                // does not rotate files. Before the first save, lastSavedUcid is null and a write
                // always happens.
                if ((lastSavedUcid != null) && (lastSavedUcid.Value == ucid))
                {
                    return;
                }

                trace.TraceEvent(TraceEventType.Verbose, 0, $"Saving {nameof(SolraLor)} snapshot {ucid} to file.");
                using (var op = new RotatedFileWriteOperation<Snapshot>(snapshot,
                                                                        (s, path) => CommandDictionaryMemoryResolver.LoadEditor(s, path, true),
                                                                        ucid))
                {
                    op.TraceSource = trace;
                    // A read operation goes along with the write. WriteToRotatedFile uses the two
                    // together.
                    using (var op2 = new RotatedFileReadOperation<Snapshot>(CommandDictionaryMemoryResolver.CopyResource) { TraceSource = trace })
                    {
                        if (!fileRotator.WriteToRotatedFile(op, op2))
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                             $"Failed to save {nameof(SolraLor)} snapshot {ucid} to file.");
                            // lastSavedUcid is left as it was, so the same ucid is attempted again
                            // on the next tick.
                            return;
                        }
                    }
                }

                // Recorded only after a successful write.
                lastSavedUcid = ucid;
            }
        }

        /// <summary>
        /// Disposes of session resources.
        /// </summary>
        public void DisposeSelection()
        {
            // Make sure that I am not disposing of timer in use by sync thread to file.
            lock (syncRoot)
            {
                // The lock waits for any save still in progress. The timer field is cleared so
                // OnTimer's finally does not call Change on it afterwards.
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Callback for routine to save the current SolraLor snapshot to file.
        /// </summary>
        /// <param name="state">
        /// State object (not used).
        /// </param>
        void OnTimer(object state)
        {
            try
            {
                // The debug name is set per callback and cleared in finally, because timer
                // callbacks run on pool threads that are reused.
                ThreadManager.AddAndSetDebugName($"{nameof(SolraLor)}.Snapshotting.FileSync.{nameof(SaveCurrentSnapshotToFile)}");

                SaveCurrentSnapshotToFile();
            }
            catch (Exception e)
            {
                // All exceptions are caught here so one failed save does not stop the periodic
                // cycle.
                trace.TraceEvent(TraceEventType.Error, 0,
                                 $@"Failed to save {nameof(SolraLor)} snapshot to file because {e}");
            }
            finally
            {
                // Re-arms for a single further run after every attempt, whether it succeeded or
                // failed.
                lock (syncRoot)
                {
                    timer?.Change(period, Timeout.InfiniteTimeSpan);
                }
                ThreadManager.ClearDebugName();
            }
        }
    }

    /// <summary>
    /// Auxiliary type for updating the name of a registered host with the name of the host
    /// recovered from a snapshot, unless the registered host is the local host.
    /// </summary>
    sealed class ConfigLayoutMemoryResolver : DisposableObject
    {
        /// <summary>
        /// Trace object for <see cref="ConfigLayoutMemoryResolver"/>.
        /// </summary>
        internal static readonly TraceSource dataInstance = NetManager.previousKeywords;

        /// <summary>
        /// The registered host that is being updated.
        /// </summary>
        Host registeredHost;

        /// <summary>
        /// Name of the snapshotted host.
        /// </summary>
        readonly string snapshottedHostName;

        /// <summary>
        /// Fixed once in the constructor, from the registered host's address compared with the net
        /// table's local value.
        /// </summary>
        bool registeredHostIsLocalHost;

        /// <summary>
        /// Whether the registered host from the snapshot is the local host.
        /// </summary>
        bool RegisteredHostIsLocalHost
        {
            get { return registeredHostIsLocalHost; }
            set { registeredHostIsLocalHost = value; }
        }

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        /// <param name="snapshottedHost">
        /// Snapshotted host.
        /// </param>
        /// <param name="netTable">
        /// Net table used to identify the local host.
        /// </param>
        public ConfigLayoutMemoryResolver(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            // Captures the name and the local-host test at construction time, so later changes to
            // the snapshotted host are not seen.
            registeredHost = snapshottedHost.RegisteredHost;

            snapshottedHostName = snapshottedHost.Host.Name;

            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.PrintFunctionAndJoinDirectory);
        }

        /// <summary>
        /// Possibly updates the after-loaded host name.
        /// </summary>
        public void SortDeviceAndJoinDirectory()
        {
            // The local host's name is never overwritten from a snapshot.
            if (RegisteredHostIsLocalHost)
            {
                dataInstance.TraceEvent(TraceEventType.Information, 0,
                                 $"Not updating name of local host to \"{snapshottedHostName}\".");
                return;
            }

            var currentName = registeredHost.Name;
            // Same name: nothing to do, and nothing is logged.
            if (currentName == snapshottedHostName)
            {
                return;
            }

            dataInstance.TraceEvent(TraceEventType.Information, 0,
                             $"Updating name of \"{currentName}\" to {snapshottedHostName}");
            registeredHost.Name = snapshottedHostName;
        }

        #region Implementation of DisposableObject

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">
        /// <c>True</c> in case managed resources should be disposed; otherwise, <c>False</c>.
        /// </param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Only clears the reference so the host is not kept alive; the host itself is
                    // not disposed.
                    registeredHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }

    /// <summary>
    /// Abstract base type classifying an <see cref="ISpecifiesFileSync"/> as code specifier.
    /// </summary>
    abstract class RegistryInvokerMemoryResolver : ISpecifiesFileSync
    {
        /// <summary>
        /// Period between successive syncs to file.
        /// </summary>
        public abstract TimeSpan Period { get; }

        /// <summary>
        /// Whether a sync to file may be undertaken at this point in time.
        /// </summary>
        public abstract bool MaySyncToFileNow { get; }

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        protected RegistryInvokerMemoryResolver()
        {
        }

        #region Implementation of ISpecifiesFileSync

        /// <summary>
        /// File-path to write all SolraLor snapshots to; not supported by code specifiers.
        /// </summary>
        string ISpecifiesFileSync.FilePath => throw new NotSupportedException();

        /// <summary>
        /// Number of rotated files to write all SolraLor snapshots into; always 1 (one).
        /// </summary>
        uint ISpecifiesFileSync.RotatedFileCount => 1;

        #endregion
    }

    /// <summary>
    /// Auxiliary type for updating snapshot host with generated <see cref="HostID"/> and (optionally)
    /// setting up <see cref="SnapshottedHost.RegisteredHost"/>.
    /// </summary>
    sealed class MenuItemScopeMemoryResolver : DisposableObject
    {
        /// <summary>
        /// Trace object for this type.
        /// </summary>
        internal static readonly TraceSource dataInstance = NetManager.previousKeywords;

        /// <summary>
        /// Information about the host from a snapshot, and instructions for registering it.
        /// </summary>
        SnapshottedHost snapshottedHost;

        /// <summary>
        /// Address of the registered host.
        /// </summary>
        Address registeredAddress;

        /// <summary>
        /// Net table to register the host ID and aliases with.
        /// </summary>
        NetTable netTable;

        /// <summary>
        /// Domain manager.
        /// </summary>
        DomainsManager domainsManager;

        /// <summary>
        /// Gets the host recovered from the snapshot.
        /// </summary>
        Host SnapshotHost => snapshottedHost.Host;

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        /// <param name="snapshottedHost">
        /// Snapshotted host including instructions for handling its registration.
        /// </param>
        /// <param name="netTable">
        /// Net table to register the host ID and aliases with.
        /// </param>
        /// <param name="domainsManager">
        /// Domain manager.
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// Snapshotted host has a null host.
        /// or
        /// Snapshotted host has unresolved host ID.
        /// </exception>
        public MenuItemScopeMemoryResolver(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            // Both checks run before any field is assigned, so an instance always holds a host
            // with a resolved ID.
            if (snapshottedHost.Host == null)
            {
                throw new ArgumentException("Host provided by snapshotted host is null",
                                            nameof(snapshottedHost));
            }

            if (!snapshottedHost.IsResolved)
            {
                throw new ArgumentException("Host ID has not been resolved",
                                            nameof(snapshottedHost));
            }

            this.snapshottedHost = snapshottedHost;
            // The address is taken now so AssignGroup still has it after the host fields change.
            registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Register the host with registered host ID and registry and assign it to its grouping.
        /// </summary>
        public void RegisterOutlineAndJoinDirectory()
        {
            // DO NOT change the order of invoking these methods.
            //
            // Whenever updating the GlobalTag registry, it is important for ALL relevant SolraLor resources
            // to have already been set!

            using (var op = new ConfigLayoutMemoryResolver(snapshottedHost, netTable)) { op.SortDeviceAndJoinDirectory(); }
            // Registers the ID and aliases before grouping and the final step, per the required
            // order noted above.
            UpdateRegisteredHostId();
            AssignGroup();
            // Runs last, once the name, ID and grouping are all in place.
            using (var op = new ServerQueueMemoryResolver(snapshottedHost, domainsManager)) { op.BatchBuildFileAndJoinDirectory(); }
        }

        /// <summary>
        /// Update host object with registered host ID.
        /// </summary>
        void UpdateRegisteredHostId()
        {
            // Works on deep clones, so the aliases on the snapshot host are not changed.
            var aliases = SnapshotHost.Aliases.DeepClones().ToList();
            if (snapshottedHost.IsNewAlias)
            {
                // When flagged as a new alias, the snapshot host's DeviceID is added as an extra
                // alias of the registered ID.
                aliases.Add(new Alias(SnapshotHost.DeviceID));
            }

            netTable.AttachFunctionAndJoinDirectory(snapshottedHost.RegisteredHostId, aliases.ToArray());

        }


        /// <summary>
        /// Assigns the registered host to the grouping of the snapshotted host, if it has one.
        /// </summary>
        void AssignGroup()
        {
            var groupingId = SnapshotHost.GroupingID;
            // A host with no grouping ID keeps whatever grouping it already has.
            if (groupingId != null)
            {
                domainsManager.AssignToGroup(registeredAddress, groupingId);
            }
        }

        #region Implementation of DisposableObject

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">
        /// <c>True</c> in case managed resources should be disposed; otherwise, <c>False</c>.
        /// </param>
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
        #endregion
    }

    /// <summary>
    /// Type handles updating <see cref="Domain"/>, <see cref="PRIRORA.SolraLor.Connections.Connection"/>, <see cref="PRIRORA.SolraLor.Permissions.Permission"/> and
    /// <see cref="PRIRORA.SolraLor.Tagging.GlobalTag"/> managers and registry with information from a <see cref="Snapshot"/>, assuming
    /// that that snapshot refers to the same <see cref="NetTable"/>/<see cref="PRIRORA.SolraLor.Hosts.HostsManager"/>.
    /// </summary>
    class DiskOptionsMemoryResolver
    {
        /// <summary>
        /// Snapshot.
        /// </summary>
        readonly Snapshot snapshot;

        /// <summary>
        /// <see cref="HostsResolver"/>.
        /// </summary>
        readonly HostsResolver hostsResolver;

        /// <summary>
        /// Resolved snapshotted host info.
        /// </summary>
        readonly SnapshottedHost[] snapshottedHosts;

        /// <summary>
        /// Type handling updating registry etc.
        /// </summary>
        readonly SolutionQueueMemoryResolver updater;

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        /// <param name="snapshot">
        /// Snapshot.
        /// </param>
        /// <param name="hostsResolver">
        /// <see cref="HostsResolver"/>.
        /// </param>
        public DiskOptionsMemoryResolver(Snapshot snapshot, HostsResolver hostsResolver)
        {
            // The constructor resolves the snapshot's hosts once; every later step works from the
            // same resolved set.
            this.snapshot = snapshot;
            this.hostsResolver = hostsResolver;
            snapshottedHosts = hostsResolver.ResolveHostsInSnapshot(snapshot);
            updater = new SolutionQueueMemoryResolver(snapshottedHosts);
        }

        /// <summary>
        /// Update <see cref="DomainsManager"/>, <see cref="PRIRORA.SolraLor.Connections.ConnectionsManager"/>,
        /// <see cref="PRIRORA.SolraLor.Permissions.PermissionsManager"/> and <see cref="PRIRORA.SolraLor.Tagging.GlobalTagsRegistry"/>
        /// with content from contained in <see cref="Snapshot"/>.
        /// </summary>
        /// <param name="managers">
        /// Net manager.
        /// </param>
        /// <param name="hostsUpdater">
        /// Registered hosts updater.
        /// </param>
        public void CheckPath(PageTreeMemoryResolver managers, IconResolverMemoryResolver hostsUpdater)
        {
            // Domains go in first so connections, permissions and tags registered afterwards see
            // them. Tags depend on the domains' Tags for resolving references.
            updater.CopyResource(managers.DomainsManager, managers.NetTableProvider.LoadEditor);
            RegisterConnections(managers.ConnectionsManager);
            RegisterPermissions(managers.PermissionsManager);
            // Tags come last because ResolveReferences reads domain tags that are already
            // registered.
            RegisterGlobalTags(managers.GlobalTagsRegistry, managers.NetTableProvider.LoadEditor);
        }

        /// <summary>
        /// Updates registered hosts and domains of <paramref name="managers"/> using the resolved
        /// snapshotted hosts.
        /// </summary>
        /// <param name="managers">
        /// Net manager.
        /// </param>
        /// <param name="hostsUpdater">
        /// Registered hosts updater.
        /// </param>
        public void ExtractComponent(PageTreeMemoryResolver managers, IconResolverMemoryResolver hostsUpdater)
        {
            // Host updates run before LoadEditor on the domains manager; this order is kept as
            // written.
            updater.JoinDirectory(hostsUpdater, managers.DomainsManager, managers.NetTableProvider.LoadEditor);
            updater.LoadEditor(managers.DomainsManager);
        }

        /// <summary>
        /// Updates <paramref name="connectionsManager"/> with connections from the snapshot.
        /// </summary>
        /// <param name="connectionsManager">
        /// Connections manager.
        /// </param>
        void RegisterConnections(PRIRORA.SolraLor.Connections.ConnectionsManager connectionsManager)
        {
            connectionsManager.Register(snapshot.NetTable.ShowGroupAndJoinDirectory.ToArray());
        }

        /// <summary>
        /// Updates <paramref name="permissionsManager"/> with permissions from the snapshot.
        /// </summary>
        /// <param name="permissionsManager">
        /// Permissions manager.
        /// </param>
        void RegisterPermissions(PRIRORA.SolraLor.Permissions.PermissionsManager permissionsManager)
        {
            foreach (var permission in snapshot.Permissions)
            {
                // Both endpoints are remapped from snapshot addresses to registered addresses
                // before the permission is registered.
                var appliesTo = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.AppliesTo);
                var target = hostsResolver.GetRegisteredAddress(snapshottedHosts, permission.Target);
                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }

        /// <summary>
        /// Updates <paramref name="globalTagsRegistry"/> with tags from the snapshot.
        /// </summary>
        /// <param name="globalTagsRegistry">
        /// GlobalTag registry.
        /// </param>
        /// <param name="netTable">
        /// <see cref="NetTable"/> to resolve tags in <see cref="Domain.Tags"/> for <see cref="Domain"/>s in.
        /// </param>
        void RegisterGlobalTags(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            // A snapshot without global tags leaves the registry untouched, and no references are
            // resolved.
            if (snapshot.GlobalTags == null)
            {
                return;
            }
            globalTagsRegistry.JoinVector(snapshot.GlobalTags);
            // Domains with null Tags contribute nothing, so they never cause a null dereference
            // here.
            globalTagsRegistry.Lookup.ResolveReferences(netTable.QuoteDriveAndJoinDirectory.SelectMany(o => o.Tags?.OfType<PRIRORA.SolraLor.Tagging.GlobalTagReference>() ?? Enumerable.Empty<PRIRORA.SolraLor.Tagging.GlobalTagReference>()));
        }
    }

    /// <summary>
    /// Updates registered hosts with information from hosts recovered from a snapshot.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    sealed class IconResolverMemoryResolver
    {
        /// <summary>
        /// Trace source.
        /// </summary>
        internal static readonly SeverityTraceSource previousKeywords = new SeverityTraceSource($"{nameof(SolraLor)}.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// NetTable.
        /// </summary>
        readonly NetTable netTable;

        /// <summary>
        /// Domain manager.
        /// </summary>
        readonly DomainsManager domainsManager;

        /// <summary>
        /// Hosts manager.
        /// </summary>
        readonly HostsManager hostsManager;

        /// <summary>
        /// Defines behaviour for updating local host.
        /// </summary>
        readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier;

        /// <summary>
        /// Initialised a new instance.
        /// </summary>
        [ImportingConstructor]
        IconResolverMemoryResolver(TextFileInvokerMemoryResolver netTableProvider, DomainsManager domainsManager, HostsManager hostsManager, [Import(AllowDefault = true)] ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier)
        {
            this.domainsManager = domainsManager;
            this.hostsManager = hostsManager;
            netTable = netTableProvider.LoadEditor;
            this.localHostSpecifier = localHostSpecifier;
        }

        /// <summary>
        /// Updates values in contained in <paramref name="snapshottedHosts"/>.
        /// </summary>
        /// <param name="snapshottedHosts">
        /// Values to update.
        /// </param>
        public void ExtractComponent(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (var snapshottedHost in snapshottedHosts)
            {
                UpdateHost(snapshottedHost);
            }
        }

        /// <summary>
        /// Updates value in <paramref name="snapshottedHost"/>.
        /// </summary>
        /// <param name="snapshottedHost">
        /// Value to update.
        /// </param>
        void UpdateHost(SnapshottedHost snapshottedHost)
        {
            var registeredHost = snapshottedHost.RegisteredHost;
            // The local host is handled apart from the rest: it is never renamed or re-registered,
            // and only its specified subdomains may load.
            if (IsLocalHost(registeredHost.Address.HostID))
            {
                UpdateLocalHost(snapshottedHost);
                return;
            }

            // A classification mismatch skips this host and logs an error. The other hosts in the
            // loop still update.
            if (!HaveSameClassification(registeredHost, snapshottedHost))
            {
                return;
            }

            using (var op = new MenuItemScopeMemoryResolver(snapshottedHost, netTable, domainsManager)) { op.RegisterOutlineAndJoinDirectory(); }

            IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Information, 0,
                             $@"Updated registered host with host ""{snapshottedHost.Host}"" recovered from snapshot.");
        }

        /// <summary>
        /// Updates local host with info from <paramref name="snapshottedHost"/> using
        /// <see cref="ISpecifiesSnapshotLoadOfLocalHost"/>, if it exists.
        /// </summary>
        /// <param name="snapshottedHost">
        /// Local host info.
        /// </param>
        void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            var host = snapshottedHost.Host;

            // With no local-host specifier, nothing from the snapshot is applied to the local
            // host.
            if (localHostSpecifier == null)
            {
                IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Information, 0,
                                 $"{nameof(UpdateLocalHost)}({snapshottedHost}): Not restoring any snapshot data for local host.");
                return;
            }

            var domainsToLoad = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
            // A null or empty list is treated as "load nothing".
            if ((domainsToLoad == null) || (domainsToLoad.Count == 0))
            {
                IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Information, 0,
                                 $"{nameof(UpdateLocalHost)}({snapshottedHost}): Specifier has specified no domains to be loaded from snapshot.");
                return;
            }

            // The clones are registered, so the manager does not share objects with the
            // specifier's list.
            var domains = domainsToLoad.DeepClones().ToArray();
            IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Information, 0,
                             $@"{nameof(UpdateLocalHost)}({snapshottedHost}): Specifier has nominated {domains.Length} domains to be loaded.");
            var failed = domainsManager.Register(domains);
            // A partial failure is only logged; the domains that did register are kept.
            if (failed.Count > 0)
            {
                IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Error, 0,
                                 $"{nameof(UpdateLocalHost)}({snapshottedHost}): Failed to register one or more domains:\n{failed.AsString(true)}");
            }
        }

        /// <summary>
        /// Whether <paramref name="hostId"/> is the ID for the local host.
        /// </summary>
        /// <param name="hostId">
        /// HostID.
        /// </param>
        /// <returns>
        /// Whether HostID is for local host.
        /// </returns>
        bool IsLocalHost(HostID hostId)
        {
            return hostId == netTable.PrintFunctionAndJoinDirectory;
        }

        /// <summary>
        /// Returns whether <paramref name="registeredHost"/> and <paramref name="snapshottedHost"/> hosts both have
        /// the same classification; logs an error if they are not the same.
        /// </summary>
        /// <param name="registeredHost">
        /// Registered host.
        /// </param>
        /// <param name="snapshottedHost">
        /// Snapshotted host.
        /// </param>
        /// <returns>
        /// Whether classifications are equal.
        /// </returns>
        bool HaveSameClassification(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var registeredClassification = registeredHost.Classification;
            var snapshottedClassification = snapshottedHost.Host.Classification;
            if (registeredClassification.Equals(snapshottedClassification))
            {
                return true;
            }

            IconResolverMemoryResolver.previousKeywords.TraceEvent(TraceEventType.Error, 0,
                             $@"Classification ""{snapshottedClassification}"" of snapshotted host does not match registered ""{registeredClassification}"", so aborting update.");
            return false;
        }
    }
}
