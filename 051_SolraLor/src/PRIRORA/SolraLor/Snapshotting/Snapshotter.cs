/*
 * Owns the snapshot lifecycle. It loads and pre-configures from a snapshot through
 * SnapshotDataLoader and clears snapshottable data through SnapshotDataClearer. It also builds the
 * current snapshot on demand from the net table, permissions, tags and labelling systems. One
 * ReaderWriterLockSlim serialises every mutation, and readers of the current snapshot take an
 * upgradeable read lock so only one can rebuild at a time. SnapshotId rises on every successful
 * load and every rebuild, so callers can tell whether a snapshot they hold is stale. Load and
 * clear raise their events only after the lock is released.
 */
using System;
using System.Linq;
using System.Threading;

using SolraLor;

using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Snapshotting {
    public sealed class Snapshotter {
        /// <summary>
        /// Cached result of GetCurrentSnapshot; it stays null until the first call, which forces a
        /// build.
        /// </summary>
        private Snapshot currentSnapshot;
        private readonly global::SolraLor.SnapshotDataLoader dataLoader;
        private readonly global::SolraLor.SnapshotDataClearer dataClearer;
        /// <summary>
        /// Backing value of SnapshotId; a fresh instance reports 0 until its first rebuild or
        /// successful load.
        /// </summary>
        private ulong snapshotId;
        private EventHandler loadedSnapshot, clearedSnapshotableData;
        internal Snapshotter() {
            dataLoader = new global::SolraLor.SnapshotDataLoader();
            dataClearer = new global::SolraLor.SnapshotDataClearer();
        }

        /// <summary>
        /// Guards currentSnapshot, snapshotId and the loader and clearer calls; Write() is used as
        /// a scoped lock inside using blocks.
        /// </summary>
        private readonly ReaderWriterLockSlim snapshotLock = new ReaderWriterLockSlim();

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.Snapshotter", System.Diagnostics.SourceLevels.Information);
        public static SeverityTraceSource Trace => trace;

        /// <summary>
        /// These re-resolve through the shared providers on every access rather than being cached,
        /// so each check and build uses the instances current at that moment.
        /// </summary>
        private NetTable CurrentNetTable => CoreComponentsImporter.NetTableProvider.NetTable;
        private PermissionsManager CurrentPermissionsManager => CoreComponentsImporter.PermissionsManager;
        private GlobalTagsRegistry CurrentTagsRegistry => CoreComponentsImporter.GlobalTagsRegistry;
        private LabellingManager CurrentLabellingManager => LabellingManager.Instance;

        public ulong SnapshotId {
            get => snapshotId;
            private set => snapshotId = value;
        }

        /// <summary>
        /// Loads a snapshot (this will resolve snapshotted data with the current state).
        /// </summary>
        public bool PreConfigureFromAndLoadSnapshot(Snapshot snapshot) {
            // The && short-circuits, so LoadSnapshot runs only when pre-configuration returns
            // true; each step takes the write lock separately rather than once for both.
            return PreConfigureFromSnapshot(snapshot) && LoadSnapshot(snapshot);
        }

        /// <summary>
        /// Loads a snapshot (this will resolve snapshotted data with the current state).
        /// </summary>
        public bool LoadSnapshot(Snapshot snapshot) {
            PriroraAssert.Assert(snapshot != null);

            using (snapshotLock.Write()) {
                // A failed load returns before the id changes, so readers keep their id and no
                // LoadedSnapshot event fires.
                if (!dataLoader.Load(snapshot)) return false;
                // Increments the id rather than resetting it, so an id read before the load is
                // never seen again.
                SnapshotId++;
            }
            // Raised after the write lock is released, so handlers can call back into this class
            // without recursing into the held lock.
            OnLoadedSnapshot();
            return true;
        }

        /// <summary>
        /// Pre-configures from a snapshot (this will resolve snapshotted data with the current state).
        /// </summary>
        public bool PreConfigureFromSnapshot(Snapshot snapshot) {
            PriroraAssert.Assert(snapshot != null);

            using (snapshotLock.Write()) {
                // Unlike LoadSnapshot, success here leaves SnapshotId unchanged and raises no
                // event.
                if (!dataLoader.PreConfigure(snapshot)) return false;
            }

            return true;
        }

        /// <summary>
        /// Clears all of the snapshottable tables that have been added to SolraLor.
        /// A SnapshotRemovedEvent will be dispatched via the SnapshotManager.
        /// </summary>
        public void ClearSnapshotableData() {
            using (snapshotLock.Write()) {
                dataClearer.Clear();
            }

            // Notification (as opposed to prior call) doesn't have to be within lock; updates snapshot when requested next.
            OnClearedSnapshotableData();
        }

        /// <summary>
        /// Gets the current snapshot for the current system environment. If the current snapshot is out of date, a new snapshot will be created.
        /// </summary>
        public Snapshot GetCurrentSnapshot(out ulong id, int? waitTimeoutMs = null) {
            // A null timeout becomes Timeout.Infinite, which waits indefinitely, while 0 makes a
            // single attempt; on timeout the caller gets a null snapshot and id 0.
            if (!snapshotLock.TryEnterUpgradeableReadLock(waitTimeoutMs ?? Timeout.Infinite)) {
                id = 0;
                return null;
            }
            try {
                // Rebuilds when nothing is cached yet or when any of the four sources reports a
                // change since its flag was last reset. Example: at id 4, a permissions change
                // produces a new snapshot and id 5, and a following call with no changes returns
                // the same object and 5.
                if (currentSnapshot == null
                     || CurrentNetTable.DataChanged
                     || CurrentPermissionsManager.PermissionDatabase.DataChanged
                     || CurrentTagsRegistry.DisposeStream.DataChanged
                     || CurrentLabellingManager.LabellingDatabase.DataChanged) {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Detected data has changed since last get; updating snapshot.");

                    // Upgrades from the upgradeable read lock to the write lock; since only one
                    // thread can hold the upgradeable lock, two callers cannot both rebuild.
                    using (snapshotLock.Write()) {
                        currentSnapshot = new Snapshot(
                                                        CurrentNetTable,
                                                        CurrentPermissionsManager.Permissions,
                                                        CurrentTagsRegistry.AllTags,
                                                        CurrentLabellingManager.LabellingSystems);
                        SnapshotId++;

                        // Flags are reset only after the new snapshot exists and while the write
                        // lock is still held, so the next call sees no change until a source
                        // reports a new one.
                        CurrentNetTable.ResetDataChanged();
                        CurrentPermissionsManager.PermissionDatabase.ResetDataChanged();
                        CurrentTagsRegistry.DisposeStream.ResetDataChanged();
                        CurrentLabellingManager.LabellingDatabase.ResetDataChanged();
                    }
                }

                id = SnapshotId;
                return currentSnapshot;
            }
            finally {
                snapshotLock.ExitUpgradeableReadLock();
            }
        }

        #region Events

        /// <summary>
        /// Handlers are added and removed without a lock. Each loop combines the delegate with the
        /// value it read and retries via CompareExchange if another thread replaced the field in
        /// the meantime.
        /// </summary>
        public event EventHandler LoadedSnapshot {
            add {
                EventHandler prev, cur = loadedSnapshot;
                do {
                    prev = cur;
                    EventHandler temp = (EventHandler) Delegate.Combine(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref loadedSnapshot, temp, prev);
                }
                while (cur != prev);
            }
            remove {
                EventHandler prev, cur = loadedSnapshot;
                do {
                    prev = cur;
                    EventHandler temp = (EventHandler) Delegate.Remove(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref loadedSnapshot, temp, prev);
                }
                while (cur != prev);
            }
        }

        private void OnLoadedSnapshot() {
            // The null-conditional reads the field once, so a concurrent removal of the last
            // handler cannot lead to invoking null.
            loadedSnapshot?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ClearedSnapshotableData {
            add {
                EventHandler prev, cur = clearedSnapshotableData;
                do {
                    prev = cur;
                    EventHandler temp = (EventHandler) Delegate.Combine(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref clearedSnapshotableData, temp, prev);
                }
                while (cur != prev);
            }
            remove {
                EventHandler prev, cur = clearedSnapshotableData;
                do {
                    prev = cur;
                    EventHandler temp = (EventHandler) Delegate.Remove(prev, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref clearedSnapshotableData, temp, prev);
                }
                while (cur != prev);
            }
        }

        private void OnClearedSnapshotableData() {
            clearedSnapshotableData?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
