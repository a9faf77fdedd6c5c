/*
 * Keeps a SolraLor snapshot in step with a set of rotated files. When file sync is enabled,
 * construction sets up a FileRotator from the FileSyncSpecifier's path and rotated-file count.
 * ConnectPane loads the newest readable file into the snapshotter and starts the sync timer.
 * ProcessDrive reads the same way but only pre-configures and starts no timer. The timer is
 * one-shot and re-armed after each save, so saves never overlap. IncreaseDeployment stops it under
 * the same lock that the save and the re-arm take.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using PRIRORA.SolraLor;

using UtilsLib = PRIRORA.UtilsLib;
using Severity = PRIRORA.Severity;
using FileRotateLib = PRIRORA.UtilsLib.FileRotate;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class RegistryLoaderSymbolSite
    {
        private static readonly TraceSource traceSource =
            new Severity.SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

        /// <summary>
        /// Guards the save, the last-saved sequence number and the stop flag, so a stop cannot race
        /// the timer's re-arm.
        /// </summary>
        private readonly object syncLock = new object();

        private readonly TimeSpan period;
        private readonly NetManager netManager;
        private readonly FileRotateLib.FileRotator fileRotator;

        private Timer syncTimer;
        /// <summary>
        /// Set once by IncreaseDeployment and never cleared; it only prevents re-arming.
        /// </summary>
        private bool isSyncStopped;

        /// <summary>
        /// Null until the first successful write; used to skip writing a snapshot whose sequence
        /// number is already on disk.
        /// </summary>
        private ulong? lastSavedSequenceNumber;
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;

        /// <summary>
        /// When sync is disabled the constructor returns early, leaving netManager and fileRotator
        /// null; ConnectPane and ProcessDrive check IsEnabled before touching them.
        /// </summary>
        internal RegistryLoaderSymbolSite(NetManager netManager)
        {
            if (!this.IsEnabled)
                return;

            this.netManager = netManager;
            this.fileRotator = new FileRotateLib.FileRotator(
                new DomainLayoutSymbolSite(Snapshotting.FileSyncSpecifier.Instance.FilePath),
                Snapshotting.FileSyncSpecifier.Instance.RotatedFileCount,
                traceSource
            );

            // Reads the sequence numbers of files already present before any read or write is
            // attempted.
            this.FileRotator.InitialiseFromExistingSequenceNumbers();
            this.period = Snapshotting.FileSyncSpecifier.Instance.Period;
        }

        public FileRotateLib.FileRotator FileRotator
            => this.fileRotator;

        private bool IsEnabled
            => Snapshotting.FileSyncSpecifier.Instance.IsEnabled;

        public bool HasLoadedInitialSnapshot
        {
            get => this.hasLoadedInitialSnapshot;
            private set => this.hasLoadedInitialSnapshot = value;
        }

        public bool HasPreconfiguredFromSnapshot
        {
            get => this.hasPreconfiguredFromSnapshot;
            private set => this.hasPreconfiguredFromSnapshot = value;
        }

        /// <summary>
        /// Loads the newest readable snapshot into the snapshotter and then starts the sync timer.
        /// The timer is also started when no file exists at all (sequence number 0), but not when
        /// files exist and none could be read or loaded. It returns true after a load or when no
        /// file exists, false otherwise.
        /// </summary>
        public bool ConnectPane()
        {
            if (!this.IsEnabled)
                return false;

            if (this.HasLoadedInitialSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");

            var readOperation =
                new FileRotateLib.RotatedFileReadOperation<Snapshot>(
                    ImageDictionarySymbolSite.RebuildPath,
                    File.Exists,
                    File.Delete
                ) { TraceSource = traceSource };

            // readSequenceNumber is tested against 0 below to tell "no file at all" apart from
            // "files exist but none gave a snapshot".
            var snapshot = this.FileRotator.ReadFromRotatedFile(readOperation, out ulong readSequenceNumber, out string filePathRead);

            if (snapshot != null)
            {
                // A snapshot that was read but rejected by the snapshotter fails the call and
                // leaves the flag unset, so a later call may try again.
                if (!this.netManager.Snapshotter.LoadSnapshot(snapshot, readSequenceNumber))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePathRead);
                    return false;
                }

                this.HasLoadedInitialSnapshot = true;
            }
            else if (readSequenceNumber == 0)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePathRead ?? "<none>");
                return false;
            }

            // Reached after a successful load or when no file exists; StartSyncTimer ignores a
            // second start.
            this.StartSyncTimer();

            return true;
        }

        /// <summary>
        /// Same read as ConnectPane, but the snapshot is used only for pre-configuration and no
        /// sync timer is started.
        /// </summary>
        public bool ProcessDrive()
        {
            if (!this.IsEnabled)
                return false;

            if (this.HasPreconfiguredFromSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");

            var readOperation =
                new FileRotateLib.RotatedFileReadOperation<Snapshot>(
                    ImageDictionarySymbolSite.RebuildPath,
                    File.Exists,
                    File.Delete
                ) { TraceSource = traceSource };

            var snapshot = this.FileRotator.ReadFromRotatedFile(readOperation, out ulong readSequenceNumber, out string filePathRead);

            if (snapshot != null)
            {
                if (!this.netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePathRead);
                    return false;
                }

                this.HasPreconfiguredFromSnapshot = true;
            }
            else if (readSequenceNumber == 0)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePathRead ?? "<none>");
                return false;
            }

            return true;
        }

        private void StartSyncTimer()
        {
            // Only one timer is ever created; after IncreaseDeployment the disposed timer stays in
            // the field, so sync cannot be restarted.
            if (this.syncTimer != null)
                return;

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", this.period);

            // Due once after the period with an infinite repeat, so it fires a single time until
            // OnSyncTimerElapsed re-arms it.
            this.syncTimer = new Timer(
                this.OnSyncTimerElapsed,
                null,
                this.period,
                Timeout.InfiniteTimeSpan
            );
        }

        private void SaveCurrentSnapshotToFile()
        {
            // This check runs outside the lock; when it refuses, the tick does nothing and the
            // timer is still re-armed.
            if (!Snapshotting.FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (this.syncLock)
            {
                // A null result means the snapshot could not be taken; the tick is skipped and
                // retried on the next period.
                var snapshot = this.netManager.Snapshotter.GetCurrentSnapshot(out ulong currentSequenceNumber, 1000);

                if (snapshot == null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }

                // An unchanged snapshot is not written again. For example, after saving sequence
                // 7, a tick that still sees 7 returns here.
                if (this.lastSavedSequenceNumber.HasValue && this.lastSavedSequenceNumber.Value == currentSequenceNumber)
                    return;

                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", currentSequenceNumber);

                var writeOperation =
                    new FileRotateLib.RotatedFileWriteOperation<Snapshot>(
                        snapshot, currentSequenceNumber,
                        (s, p) => ImageDictionarySymbolSite.ChangeMemory(s, p, true),
                        File.Exists, File.Delete
                    ) { TraceSource = traceSource };

                // On a failed write lastSavedSequenceNumber is left as it was, so the next tick
                // tries the same snapshot again.
                if (!this.FileRotator.WriteToRotatedFile(writeOperation))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", currentSequenceNumber);
                    return;
                }

                this.lastSavedSequenceNumber = currentSequenceNumber;
            }
        }

        /// <summary>
        /// Sets the stop flag and disposes the timer under the lock; with no timer started it does
        /// nothing.
        /// </summary>
        public void IncreaseDeployment()
        {
            lock (this.syncLock)
            {
                var localSyncTimer = this.syncTimer;

                if (localSyncTimer == null)
                    return;

                this.isSyncStopped = true;
                localSyncTimer.Dispose();
            }
        }

        /// <summary>
        /// Runs on a timer thread; any exception from the save is logged and not rethrown.
        /// </summary>
        private void OnSyncTimerElapsed(object state)
        {
            try
            {
                UtilsLib.ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                this.SaveCurrentSnapshotToFile();
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", e);
            }
            finally
            {
                // Re-arms under the lock only if no stop was requested, so a timer disposed by
                // IncreaseDeployment is not changed afterwards.
                lock (this.syncLock)
                {
                    if (!this.isSyncStopped)
                        this.syncTimer?.Change(this.period, Timeout.InfiniteTimeSpan);
                }
                UtilsLib.ThreadManager.ClearDebugName();
            }
        }
    }
}
