/*
 * Keeps snapshots on disk through a FileRotator. At startup it either loads the newest readable
 * rotated file into the snapshotter or pre-configures from it. After a successful load, or when no
 * files exist, it saves the current snapshot periodically. The timer is one-shot: each tick saves
 * and then re-arms itself for another period, so saves never overlap. syncLock guards the timer
 * field and the saving, so ProcessDrive can stop the cycle safely between ticks. Each feature
 * checks FileSyncSpecifier.Instance.IsEnabled and does nothing when sync is disabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    internal sealed class IconCollectionDatabaseEditor
    {
        internal IconCollectionDatabaseEditor(NetManager netManager)
        {
            // When sync is disabled every field keeps its default, and the public methods return
            // early on the same IsEnabled check.
            if (!IsEnabled)
                return;

            this.netManager = netManager;
            fileRotator = new FileRotator(new ImageProviderDatabaseEditor(FileSyncSpecifier.Instance.FilePath),
                FileSyncSpecifier.Instance.RotatedFileCount, trace);
            // Picks up the sequence numbers already on disk, so that new writes continue the
            // rotation instead of restarting it.
            FileRotator.InitialiseFromExistingSequenceNumbers();

            syncPeriod = FileSyncSpecifier.Instance.Period;
        }

        private static readonly TraceSource trace = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

        private readonly TimeSpan syncPeriod;

        private readonly object syncLock = new object();

        private System.Threading.Timer syncTimer;

        /// <summary>
        /// Null until the first successful write. Used to skip writing a snapshot whose sequence
        /// number has already been saved.
        /// </summary>
        private ulong? lastSavedSequenceNumber;

        private readonly NetManager netManager;

        private readonly FileRotator fileRotator;

        /// <summary>
        /// Set only after the snapshotter accepts a loaded file. It guards ExtractBuilder against a
        /// second load.
        /// </summary>
        private bool hasLoadedInitialSnapshot;

        private bool hasPreconfiguredFromSnapshot;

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

        /// <summary>
        /// Returns true when a snapshot loaded or no files exist. The sync timer starts in those
        /// cases, and stays stopped when files exist but none could be read or loading failed.
        /// </summary>
        public bool ExtractBuilder()
        {
            if (!IsEnabled)
                return false;

            // A second call never re-reads files and never starts a second timer.
            if (HasLoadedInitialSnapshot)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
            RotatedFileReadOperation<Snapshot> operation =
                new RotatedFileReadOperation<Snapshot>(ConditionCollectionDatabaseEditor.InsertXmlFile, File.Exists, File.Delete)
                {TraceSource = trace};
            RotatedFileReadOperation<Snapshot> readOperation = operation;
            // sequenceNumber tells the two failure cases apart: it is 0 when no files were found,
            // and nonzero when files existed but none could be read.
            Snapshot snapshot = FileRotator.ReadFromRotatedFile(readOperation, out ulong sequenceNumber, out string path);
            if (snapshot != null)
            {
                // A file that reads correctly but is rejected by the snapshotter also leaves the
                // timer stopped.
                if (!netManager.Snapshotter.LoadSnapshot(snapshot, sequenceNumber))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
                    return false;
                }
                HasLoadedInitialSnapshot = true;
            }
            else if (sequenceNumber == 0UL)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", path ?? "<none>");
                return false;
            }

            StartSyncTimer();
            return true;
        }

        /// <summary>
        /// Uses the same read and outcome rules as ExtractBuilder, but hands the snapshot to
        /// PreConfigureFromSnapshot and never starts the sync timer.
        /// </summary>
        public bool CloneQueue()
        {
            if (!IsEnabled)
                return false;

            if (HasPreconfiguredFromSnapshot)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
            RotatedFileReadOperation<Snapshot> operation = new RotatedFileReadOperation<Snapshot>(ConditionCollectionDatabaseEditor.InsertXmlFile, File.Exists, File.Delete)
            {
                TraceSource = trace
            };
            RotatedFileReadOperation<Snapshot> readOperation = operation;
            Snapshot snapshot = FileRotator.ReadFromRotatedFile(readOperation, out ulong sequenceNumber, out string path);
            if (snapshot != null)
            {
                // The sequence number read from the file is not passed here, unlike in
                // LoadSnapshot.
                if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
                    return false;
                }
                HasPreconfiguredFromSnapshot = true;
            }
            else if (sequenceNumber == 0UL)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", path ?? "<none>");
                return false;
            }

            return true;
        }

        private void StartSyncTimer()
        {
            // Once a timer exists, further calls do nothing, so there is at most one save cycle.
            if (syncTimer != null)
                return;
            trace.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", syncPeriod);
            // An infinite period makes the timer fire once. OnSyncTimerElapsed re-arms it after
            // each save completes.
            syncTimer = new System.Threading.Timer(OnSyncTimerElapsed, null, syncPeriod, Timeout.InfiniteTimeSpan);
        }

        private void SaveCurrentSnapshotToFile()
        {
            // When the specifier refuses, this tick is skipped, and the timer still re-arms in
            // OnSyncTimerElapsed.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
            }
            else
            {
                // Holding the lock keeps ProcessDrive from disposing the timer in the middle of a
                // save, and keeps lastSavedSequenceNumber consistent.
                lock (syncLock)
                {
                    ulong sequenceNumber;
                    Snapshot snapshot = netManager.Snapshotter.GetCurrentSnapshot(out sequenceNumber, 1000);
                    // A null snapshot is treated as locked down; this tick writes nothing and the
                    // next one tries again.
                    if (snapshot == null)
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                        return;
                    }
                    // An unchanged sequence number skips the write. For example, if 7 was last
                    // saved and the current snapshot is 7, nothing is written; at 8 the file is
                    // written and 8 is recorded.
                    if (lastSavedSequenceNumber.HasValue && lastSavedSequenceNumber.Value == sequenceNumber)
                        return;
                    trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);
                    RotatedFileWriteOperation<Snapshot> operation = new RotatedFileWriteOperation<Snapshot>(snapshot, sequenceNumber, (toSave, filePath) => ConditionCollectionDatabaseEditor.EnableQueue(toSave, filePath, true), File.Exists, File.Delete)
                    {
                        TraceSource = trace
                    };
                    RotatedFileWriteOperation<Snapshot> writeOperation = operation;
                    // The sequence number is recorded only after a successful write, so a failed
                    // save is tried again on the next tick.
                    if (!FileRotator.WriteToRotatedFile(writeOperation))
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
                    }
                    else
                    {
                        lastSavedSequenceNumber = sequenceNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Setting the field to null inside the lock means a tick that is running can no longer
        /// re-arm, and any later StartSyncTimer call would create a new timer.
        /// </summary>
        public void ProcessDrive() { lock (syncLock) { syncTimer?.Dispose(); syncTimer = null; } }

        private void OnSyncTimerElapsed(object state)
        {
            // Exceptions are caught and logged so that a single failed save cannot stop the
            // periodic cycle.
            try
            {
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                SaveCurrentSnapshotToFile();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex);
            }
            finally
            {
                // Re-arms only when the timer still exists. After ProcessDrive has run, the null
                // check ends the cycle.
                lock (syncLock) syncTimer?.Change(syncPeriod, Timeout.InfiniteTimeSpan);
                ThreadManager.ClearDebugName();
            }
        }
    }
}
