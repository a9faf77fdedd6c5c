/*
 * Writes the current network snapshot to a set of rotated local files at a fixed period, and at
 * startup can restore from or pre-configure from those files. All of it depends on the specifier's
 * IsEnabled flag: when that is off, the constructor leaves the rotator unset and the public load
 * methods return false. A successful LoadInitialSnapshotFromFile starts a one-shot timer. Each
 * tick runs SyncToFile, which saves through SaveCurrentSnapshotToFile and then re-arms the timer.
 * Saving, re-arming and StopSync all take the gate lock, so a stop waits for any save in progress
 * and blocks a later re-arm.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;
using File = System.IO.File;

namespace SolraLor
{
    internal sealed class FileSync
    {
        #region Instance variables
        private static readonly TraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);
        private readonly TimeSpan period;
        private Timer timer;
        /// <summary>
        /// Sequence number of the last snapshot written successfully; it is null until the first
        /// write, so the first tick always writes.
        /// </summary>
        private ulong? savedSnapshotNumber;
        private readonly NetManager netManager;
        private readonly FileRotator fileRotator;
        private readonly object gate = new object();
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;
        #endregion

        #region Construction
        /// <summary>Abstracts sync of snapshots to local files.</summary>
        /// <param name="netManager">Must cater for active persistence for requested operation.</param>
        internal FileSync(NetManager netManager)
        {
            // When disabled, fileRotator stays null and period stays zero; the load methods check
            // IsEnabled again, and the timer that reaches the save path is only started after such
            // a check.
            if (IsEnabled)
            {
                this.netManager = netManager;
                fileRotator = new FileRotator(new RotatableFilePath(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount, traceSource);
                FileRotator.InitialiseFromExistingSequenceNumbers();
                period = FileSyncSpecifier.Instance.Period;
            }
        }
        #endregion

        #region State interface
        public FileRotator FileRotator => fileRotator;

        private bool IsEnabled => FileSyncSpecifier.Instance.IsEnabled;

        public bool HasLoadedInitialSnapshot
        {
            get => hasLoadedInitialSnapshot;
            private set => hasLoadedInitialSnapshot = value;
        }

        public bool HasPreconfiguredFromSnapshot
        {
            get => hasPreconfiguredFromSnapshot;
            private set => hasPreconfiguredFromSnapshot = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads snapshot from file. It MUST have been initialised before this is called.
        /// </summary>
        /// <returns>
        /// Whether sync-to-file has been started, either after loading a snapshot from file (in which case
        /// <see cref="HasLoadedInitialSnapshot"/> will be <c>true</c>) or because no files were available. If not, you
        /// should probably select some other recommended action to recover (e.g. let local host sync to the network in
        /// some timely fashion).
        /// </returns>
        public bool LoadInitialSnapshotFromFile()
        {
            if (!IsEnabled) return false;
            // A second call is refused and does not start sync again, so state that has already
            // been applied is not loaded over.
            if (HasLoadedInitialSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
            var fromFile = new RotatedFileReadOperation<Snapshot>(SnapshotFile.Load, File.Exists, File.Delete)
                           { TraceSource = traceSource };
            // sequenceNumber and path are returned even when snapshot is null; the branch below
            // uses sequenceNumber to tell an empty file set from failed reads.
            var snapshot = FileRotator.ReadFromRotatedFile(fromFile, out var sequenceNumber, out var path);
            if (snapshot != null)
            {
                // On failure, sync is not started and the flag stays false, so the call can be
                // retried.
                if (!this.netManager.Snapshotter.LoadSnapshot(snapshot, sequenceNumber))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
                    return false;
                }
                HasLoadedInitialSnapshot = true;
            }
            else
            {
                // A null snapshot with sequenceNumber 0 is treated as no files at all: sync still
                // starts and true is returned. Any other value, such as 3, means files existed but
                // none gave a snapshot, so the method returns false without starting sync.
                if (sequenceNumber == 0)
                    traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", path ?? "<none>");
                    return false;
                }
            }
            // Reached both after a successful load and when no files existed, so an empty file set
            // is filled by the first tick.
            BeginSync();
            return true;
        }

        /// <summary>
        /// Reads the same rotated files as LoadInitialSnapshotFromFile, but passes the snapshot to
        /// PreConfigureFromSnapshot without its sequence number and never starts sync. It keeps its
        /// own flag, so it can run before or after the initial load, and each call reads the files
        /// again.
        /// </summary>
        public bool PreConfigureFromSnapshotFile()
        {
            if (!IsEnabled) return false;
            if (HasPreconfiguredFromSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
            var fromFile = new RotatedFileReadOperation<Snapshot>(SnapshotFile.Load, File.Exists, File.Delete) { TraceSource = traceSource };
            var snapshot = FileRotator.ReadFromRotatedFile(fromFile, out var sequenceNumber, out var path);
            if (snapshot != null)
            {
                if (!this.netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
                    return false;
                }
                HasPreconfiguredFromSnapshot = true;
            }
            else
            {
                if (sequenceNumber == 0)
                    traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", path ?? "<none>");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts periodic sync internally. You should not call this directly unless you've initialised from snapshot without
        /// starting sync.
        /// </summary>
        private void BeginSync()
        {
            // Repeated calls do nothing while a timer exists.
            if (timer != null) return;
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", period);
            // The timer fires once: the first save happens one period after start, and SyncToFile
            // schedules each later run only after the previous run ends, so saves never overlap.
            timer = new Timer(SyncToFile, null, dueTime: period, period: Timeout.InfiniteTimeSpan);
        }

        private void SaveCurrentSnapshotToFile()
        {
            // Checked before the lock is taken. When it refuses, nothing is written, but the tick
            // still re-arms the timer, so the check is repeated next period.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }
            lock (gate)
            {
                var snapshot = netManager.Snapshotter.GetCurrentSnapshot(out var sequenceNumber, 1000);
                if (snapshot == null) { traceSource.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken."); return; }
                // Skips the write when nothing has changed: if snapshot 7 was saved and the
                // current one is still 7, no file is touched.
                if (savedSnapshotNumber != null && savedSnapshotNumber.Value == sequenceNumber) return;
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);
                var toFile = new RotatedFileWriteOperation<Snapshot>(snapshot, sequenceNumber, (s, path) => SnapshotFile.Save(s, path, true), File.Exists, File.Delete) { TraceSource = traceSource };
                if (!FileRotator.WriteToRotatedFile(toFile))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
                    return;
                }
                // Recorded only after a successful write, so a failed write is retried at the next
                // tick.
                savedSnapshotNumber = sequenceNumber;
            }
        }

        public void StopSync()
        {
            // Taking the lock makes this wait for a save in progress. Setting timer to null stops
            // SyncToFile's finally block from re-arming it.
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Runs as a timer callback. Every exception is caught and traced, so the finally block
        /// always re-arms the timer and clears the debug name.
        /// </summary>
        private void SyncToFile(object _)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                SaveCurrentSnapshotToFile();
            }
            catch (Exception ex) { traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex); }
            finally
            {
                lock (gate)
                {
                    timer?.Change(dueTime: period, period: Timeout.InfiniteTimeSpan);
                }
                ThreadManager.ClearDebugName();
            }
        }
        #endregion
    }
}
