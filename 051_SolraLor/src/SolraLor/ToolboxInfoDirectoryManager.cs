/*
 * Keeps the SolraLor snapshot in step with a set of rotated files. At start-up it reads the newest
 * readable file back and either loads it as the initial snapshot or uses it only to pre-configure.
 * After an initial load it writes the current snapshot out again every period.
 * FileSyncSpecifier.Instance supplies whether sync is enabled, the path, rotated-file count,
 * period and a per-tick permission to write. A one-shot timer that each callback re-arms drives
 * the saves, so saves never overlap. The lock orders saving against shutdown, and the last saved
 * snapshot ID stops unchanged state from being rewritten.
 */
namespace SolraLor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.FileRotate;

    /// <summary>
    ///     Provides for synchronisation between snapshot and file.
    /// </summary>
    internal sealed class ToolboxInfoDirectoryManager
    {
        #region Static Fields

        /// <summary>
        /// Shared by all instances and handed to the file rotator and to every read or write
        /// operation, so rotation and snapshot I/O messages appear under one source name.
        /// </summary>
        private static readonly TraceSource tracer = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

        #endregion

        #region Fields

        /// <summary>
        /// Held for the whole of a save and while the timer is disposed, so shutdown on another
        /// thread cannot dispose the timer part-way through a write.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        ///     The period between synchronisations with file.
        /// </summary>
        private readonly TimeSpan period;

        /// <summary>
        /// Null until StartSyncTimer runs; it is created one-shot and re-armed by
        /// OnSyncTimerElapsed after each tick.
        /// </summary>
        private Timer syncTimer;

        /// <summary>
        /// ID of the last snapshot written successfully. It is null until the first write, so the
        /// first tick always saves. It is set only after WriteToRotatedFile succeeds, so a failed
        /// write is tried again on the next tick even if the snapshot has not changed.
        /// </summary>
        private ulong? lastSavedSnapshotId;

        private readonly NetManager netManager;

        private readonly FileRotator fileRotator;

        /// <summary>
        /// Set only after LoadSnapshot succeeds; a run that finds no files leaves it false, so a
        /// later PublishPartition call reads the files again.
        /// </summary>
        private bool hasLoadedInitialSnapshot;

        /// <summary>
        /// Set only after PreConfigureFromSnapshot succeeds and independent of the load flag, so
        /// pre-configuring does not block a later initial load.
        /// </summary>
        private bool hasPreconfiguredFromSnapshot;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="T:SolraLor.ToolboxInfoDirectoryManager" /> class.
        /// </summary>
        /// <param name="netManager">
        ///     The snapshottable that will be synced to file.
        /// </param>
        internal ToolboxInfoDirectoryManager(NetManager netManager)
        {
            // With file sync disabled the instance stays inert: netManager and fileRotator stay
            // null and period zero, which is why PublishPartition and RemovePciture re-check
            // MayRun before touching them.
            if (!this.MayRun)
            {
                return;
            }

            this.netManager = netManager;
            this.fileRotator = new FileRotator(
                new DialogTableDirectoryManager(FileSyncSpecifier.Instance.FilePath),
                FileSyncSpecifier.Instance.RotatedFileCount,
                ToolboxInfoDirectoryManager.tracer);
            // Run before any read or write so the rotator knows which sequence numbers are already
            // on disk.
            this.fileRotator.InitialiseFromExistingSequenceNumbers();
            this.period = FileSyncSpecifier.Instance.Period;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the file rotator.
        /// </summary>
        public FileRotator FileRotator => this.fileRotator;

        /// <summary>
        ///     Gets a value indicating whether this instance may run.
        /// </summary>
        private bool MayRun => FileSyncSpecifier.Instance.IsEnabled;

        /// <summary>
        ///     Gets a value indicating whether this instance has loaded initial snapshot.
        /// </summary>
        public bool HasLoadedInitialSnapshot
        {
            get
            {
                return this.hasLoadedInitialSnapshot;
            }

            private set
            {
                this.hasLoadedInitialSnapshot = value;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance has identified any entities defined in snapshot.
        /// </summary>
        public bool HasPreconfiguredFromSnapshot
        {
            get
            {
                return this.hasPreconfiguredFromSnapshot;
            }

            private set
            {
                this.hasPreconfiguredFromSnapshot = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Loads an initial snapshot from file.
        /// </summary>
        public bool PublishPartition()
        {
            if (!this.MayRun)
            {
                return false;
            }

            // Refuses a second load with a warning and false rather than replaying a file snapshot
            // over one already loaded.
            if (this.HasLoadedInitialSnapshot)
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");

            var readOperation = new RotatedFileReadOperation<Snapshot>(
                AspectHelperDirectoryManager.SortStore,
                File.Exists,
                File.Delete) { TraceSource = ToolboxInfoDirectoryManager.tracer };

            // Null means no usable snapshot; snapshotId then separates the no-files case (0) from
            // files that were present but gave no valid snapshot (non-zero), and path names the
            // file concerned for the trace.
            var snapshot = this.FileRotator.ReadFromRotatedFile(
                readOperation,
                out var snapshotId,
                out var path);
            if (snapshot != null)
            {
                // A snapshot that was read but rejected by the snapshotter returns false before
                // StartSyncTimer, so this call starts no periodic saving.
                if (!this.netManager.Snapshotter.LoadSnapshot(snapshot, snapshotId))
                {
                    ToolboxInfoDirectoryManager.tracer.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "Failed to load initial SolraLor snapshot read from \"{0}\".",
                        path);
                    return false;
                }

                this.HasLoadedInitialSnapshot = true;
            }
            else if (snapshotId == 0)
            {
                // An empty directory is not an error; control falls through to start the timer so
                // the current state begins to be saved.
                ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    path ?? "<none>");
                // Files exist but none yielded a snapshot; returning before StartSyncTimer keeps
                // this call from starting periodic writes.
                return false;
            }

            // Reached after a successful load or when there were no files; a second call is
            // ignored by StartSyncTimer once the timer exists.
            this.StartSyncTimer();

            // Returns true once a snapshot has loaded or there was nothing to load; every failure
            // path above returns false.
            return true;
        }

        /// <summary>
        ///     Loads an pre-configuration from snapshot from file.
        /// </summary>
        public bool RemovePciture()
        {
            if (!this.MayRun)
            {
                return false;
            }

            if (this.HasPreconfiguredFromSnapshot)
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");

            var readOperation = new RotatedFileReadOperation<Snapshot>(
                AspectHelperDirectoryManager.SortStore,
                File.Exists,
                File.Delete) { TraceSource = ToolboxInfoDirectoryManager.tracer };

            var snapshot = this.FileRotator.ReadFromRotatedFile(
                readOperation,
                out var snapshotId,
                out var path);
            if (snapshot != null)
            {
                // Same read as PublishPartition, but the snapshot goes to
                // PreConfigureFromSnapshot, which takes no ID, and no path in this method starts
                // the timer.
                if (!this.netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    ToolboxInfoDirectoryManager.tracer.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "Failed to load initial SolraLor snapshot read from \"{0}\".",
                        path);
                    return false;
                }

                this.HasPreconfiguredFromSnapshot = true;
            }
            else if (snapshotId == 0)
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    path ?? "<none>");
                return false;
            }

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Starts the synchronisation timer.
        /// </summary>
        private void StartSyncTimer()
        {
            if (this.syncTimer != null)
            {
                return;
            }

            ToolboxInfoDirectoryManager.tracer.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Starting SolraLor snapshot sync timer with duration {0}.",
                this.period);

            // Due time is the period and the repeat interval infinite, so the timer fires once;
            // re-arming only after the save finishes keeps a slow save from overlapping the next
            // tick.
            this.syncTimer = new Timer(this.OnSyncTimerElapsed, null, this.period, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        ///     Takes the current snapshot and writes it to file.
        /// </summary>
        private void SaveCurrentSnapshotToFile()
        {
            // Checked outside the lock; when the specifier refuses, this tick is skipped and the
            // callback's finally still re-arms the timer, so the save is tried again one period
            // later.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                ToolboxInfoDirectoryManager.tracer.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (this.syncLock)
            {
                var currentSnapshot = this.netManager.Snapshotter.GetCurrentSnapshot(out var snapshotId, 1000);
                // A null result is treated as the snapshot being locked down; the tick is skipped
                // and lastSavedSnapshotId is left as it was.
                if (currentSnapshot == null)
                {
                    ToolboxInfoDirectoryManager.tracer.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }

                // Only save if the new snapshot differs to ours.
                if (this.lastSavedSnapshotId.HasValue && this.lastSavedSnapshotId.Value == snapshotId)
                {
                    // E.g. after snapshot 7 has been saved, a tick that again sees ID 7 returns
                    // here; once the snapshotter reports 8 the files are written again.
                    return;
                }

                ToolboxInfoDirectoryManager.tracer.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Saving SolraLor snapshot {0} to file.",
                    snapshotId);

                var saveOperation = new RotatedFileWriteOperation<Snapshot>(
                    currentSnapshot,
                    snapshotId,
                    (snapshot, path) => AspectHelperDirectoryManager.ConnectToolbox(snapshot, path, true),
                    File.Exists,
                    File.Delete) { TraceSource = ToolboxInfoDirectoryManager.tracer };

                var success = this.FileRotator.WriteToRotatedFile(saveOperation);
                if (!success)
                {
                    ToolboxInfoDirectoryManager.tracer.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to save SolraLor snapshot {0} to file.",
                        snapshotId);
                    return;
                }

                this.lastSavedSnapshotId = snapshotId;
            }
        }

        /// <summary>
        ///     Signals that synchronisation with file should cease, thereafter.  This call does not block.
        /// </summary>
        public void SearchProject()
        {
            lock (this.syncLock)
            {
                // Taking the lock makes disposal wait for any save that is in progress.
                this.syncTimer?.Dispose();
            }
        }

        /// <summary>
        ///     Callback that is used to synchronise current snapshot with file.
        /// </summary>
        /// <param name="state">
        ///     The asynchronous check state.
        /// </param>
        private void OnSyncTimerElapsed(object state)
        {
            try
            {
                // The thread's debug name is set for the length of the save and cleared in
                // finally, even when the save throws.
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");

                this.SaveCurrentSnapshotToFile();
                // Returning from try still runs finally, so the timer is re-armed after a success
                // as well as after the catch.
                return;
            }
            catch (Exception e)
            {
                // Logged rather than rethrown, since an unhandled exception on a timer callback
                // thread would bring down the process and end future ticks.
                ToolboxInfoDirectoryManager.tracer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to save SolraLor snapshot to file because {0}",
                    e);
            }
            finally
            {
                try
                {
                    // Re-arms the timer for a full period counted from the end of this save; after
                    // SearchProject has disposed it, Change throws and the empty catch ends the
                    // cycle quietly.
                    this.syncTimer?.Change(this.period, Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                }

                ThreadManager.ClearDebugName();
            }
        }

        #endregion
    }
}
