/*
 * Keeps the SolraLor snapshot on disk across a set of rotated files. When the specifier reports
 * sync as enabled, the constructor builds a FileRotator from the specifier's path and rotation
 * count. When it is disabled, PublishActivator and AddView return false at once. PublishActivator
 * reads the newest readable file into the Snapshotter and only then starts a one-shot timer.
 * AddView reads the same way for pre-configuration but starts no timer. Each timer tick saves the
 * current snapshot if its sequence has moved and then re-arms under syncLock. SavePackage sets a
 * stop flag under that same lock, so no further re-arm follows.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

// ReSharper disable PossibleMultipleEnumeration

namespace SolraLor
{
    internal sealed class RegistryOptions
    {
        #region Class-Scope Fields

        /// <summary>
        /// The source is created with SourceLevels.Information. Under TraceSource filtering, the
        /// Verbose events in this class (load, start and save notices) are dropped unless the level
        /// is raised in configuration.
        /// </summary>
        private static readonly TraceSource trace
            = new PRIRORA.Severity.SeverityTraceSource(
                "SolraLor.Snapshotting.FileSync",
                SourceLevels.Information);

        #endregion

        #region Instance Fields

        /// <summary>
        /// Read from the specifier once, in the constructor. It is used both as the first due time
        /// and for every re-arm of the timer.
        /// </summary>
        private readonly TimeSpan period;
        /// <summary>
        /// Guards the save path, the stop flag and the timer re-arm, so a save, a stop and a re-arm
        /// never interleave.
        /// </summary>
        private readonly object syncLock = new object();
        private Timer syncTimer;
        /// <summary>
        /// Stays null until the first successful write. It is compared with the Snapshotter's
        /// sequence so that unchanged data is not written again. It is set only after a write
        /// succeeds, so a failed write is retried on the next tick.
        /// </summary>
        private ulong? lastSavedSequence;
        private readonly NetManager netManager;
        private readonly FileRotator fileRotator;
        /// <summary>
        /// Set only after a successful load, so a failed PublishActivator call can be retried by a
        /// later call.
        /// </summary>
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;
        /// <summary>
        /// Set by SavePackage and read in the timer callback's finally block, both under syncLock.
        /// </summary>
        private bool isSyncStopped;

        #endregion

        #region Constructors

        internal RegistryOptions(NetManager netManager)
        {
            // When the specifier is disabled, netManager and fileRotator stay null and period
            // stays zero.
            if (IsEnabled)
            {
                this.netManager = netManager;
                fileRotator = new FileRotator(
                    new FormQueue(FileSyncSpecifier.Instance.FilePath),
                    FileSyncSpecifier.Instance.RotatedFileCount,
                    trace);
                FileRotator.InitialiseFromExistingSequenceNumbers();
                period = FileSyncSpecifier.Instance.Period;
            }
        }

        #endregion

        #region Instance Properties

        public FileRotator FileRotator
        {
            get { return fileRotator; }
        }

        private bool IsEnabled
        {
            get { return FileSyncSpecifier.Instance.IsEnabled; }
        }

        public bool HasLoadedInitialSnapshot
        {
            get { return hasLoadedInitialSnapshot; }
            private set { hasLoadedInitialSnapshot = value; }
        }

        public bool HasPreconfiguredFromSnapshot
        {
            get { return hasPreconfiguredFromSnapshot; }
            private set { hasPreconfiguredFromSnapshot = value; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Loads the newest readable snapshot into the Snapshotter and starts the sync timer. It
        /// returns true after a load or when there were no files to read, false on failure.
        /// </summary>
        public bool PublishActivator()
        {
            if (!IsEnabled)
                return false;

            if (HasLoadedInitialSnapshot)
            {
                trace.TraceEvent(
                    TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(
                TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");

            var operation = new RotatedFileReadOperation<Snapshot>(
                DiskProvider.PrintEditor,
                System.IO.File.Exists,
                System.IO.File.Delete)
            {
                TraceSource = trace
            };

            // A null snapshot is split by the out sequence. With sequence 0 it is logged as no
            // files available, still counts as success, and the timer starts. With any other
            // sequence it is logged as an error and false is returned without starting the timer.
            var snapshot = fileRotator.ReadFromRotatedFile(operation, out var sequence, out var openPath);
            if (snapshot != null)
            {
                // If the Snapshotter rejects the snapshot, false is returned, and neither the flag
                // nor the timer is set.
                if (!netManager.Snapshotter.LoadSnapshot(snapshot, sequence))
                {
                    trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        $@"Failed to load initial SolraLor snapshot read from ""{openPath}"".");
                    return false;
                }
                // Once this is set, any further call warns and returns false.
                HasLoadedInitialSnapshot = true;
            }
            else
            {
                if (sequence == 0)
                {
                    trace.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "No files available for initial SolraLor snapshot load.");
                }
                else
                {
                    trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $@"Failed to obtain any valid SolraLor snapshot from file {openPath ?? "<none>"}; sync-to-file routine will not be started.");
                    return false;
                }
            }

            // Reached only after a successful load or in the sequence-0 case. The timer is never
            // started on a failed read or a failed load.
            StartSyncTimer();
            return true;
        }

        /// <summary>
        /// Reads files the same way as PublishActivator, but passes the snapshot to
        /// PreConfigureFromSnapshot, ignores the sequence and never starts the timer. Its flag is
        /// separate from HasLoadedInitialSnapshot, so both methods can succeed once each.
        /// </summary>
        public bool AddView()
        {
            if (!IsEnabled)
                return false;

            if (HasPreconfiguredFromSnapshot)
            {
                trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Pre-configuration has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Pre-configuring from SolraLor snapshot.");

            var operation = new RotatedFileReadOperation<Snapshot>(
                DiskProvider.PrintEditor,
                System.IO.File.Exists,
                System.IO.File.Delete)
            {
                TraceSource = trace
            };

            var snapshot = fileRotator.ReadFromRotatedFile(operation, out var sequence, out var openPath);
            if (snapshot != null)
            {
                if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        $@"Failed to load initial SolraLor snapshot read from ""{openPath}"".");
                    return false;
                }
                HasPreconfiguredFromSnapshot = true;
            }
            else
            {
                if (sequence == 0)
                {
                    trace.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "No files available for initial SolraLor snapshot load.");
                }
                else
                {
                    trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $@"Failed to obtain any valid SolraLor snapshot from file {openPath ?? "<none>"}; sync-to-file routine will not be started.");
                    return false;
                }
            }

            return true;
        }

        private void StartSyncTimer()
        {
            // This guard turns repeat calls into no-ops, so at most one timer exists at a time.
            if (syncTimer != null)
                return;

            trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Starting SolraLor snapshot sync timer with duration {0}.",
                period);

            // The due time is period and the repeat interval is infinite, so the timer fires once.
            // OnSyncTimerElapsed re-arms it after each run, so ticks never overlap. The gap is
            // counted from the end of one save: with a 30 s period and a 5 s save, a save starts
            // about every 35 s.
            syncTimer = new Timer(
                OnSyncTimerElapsed, 
                null, 
                period, 
                Timeout.InfiniteTimeSpan);
        }

        private void SaveCurrentSnapshotToFile()
        {
            // Checked outside the lock. A false value skips only this tick; the callback's finally
            // block still re-arms the timer for a full period.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                trace.TraceEvent(
                    TraceEventType.Verbose, 
                    0,
                    $"Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (syncLock)
            {
                var snapshot = netManager.Snapshotter.GetCurrentSnapshot(out var sequence, 1000);

                // A null snapshot is treated as lock-down. The tick is skipped and tried again
                // after the next period.
                if (snapshot == null)
                {
                    trace.TraceEvent(
                        TraceEventType.Warning, 
                        0,
                        $"SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }
                // If the sequence hasn't advanced there's no point in writing an identical data set
                if (lastSavedSequence.HasValue && lastSavedSequence.Value == sequence)
                    return;

                trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Saving SolraLor snapshot {0} to file.",
                    sequence);

                var operation =
                    new RotatedFileWriteOperation<Snapshot>(
                        snapshot,
                        sequence,
                        (s, c) => DiskProvider.UncheckGroup(s, c, true),
                        System.IO.File.Exists,
                        System.IO.File.Delete)
                    {
                        TraceSource = trace
                    };

                // On failure, lastSavedSequence is left unchanged, so the same sequence is written
                // again on the next tick.
                if (!fileRotator.WriteToRotatedFile(operation))
                {
                    trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to save SolraLor snapshot {0} to file.",
                        sequence);
                    return;
                }

                lastSavedSequence = sequence;
            }
        }

        /// <summary>
        /// Taking syncLock makes this wait for any save in progress. Because the callback re-arms
        /// only under that lock, and only after checking the flag, a tick cannot re-arm the timer
        /// once this has run. If the timer was never started, only the flag is set.
        /// </summary>
        public void SavePackage()
        {
            lock (syncLock)
            {
                isSyncStopped = true;
                syncTimer?.Dispose();
            }
        }

        private void OnSyncTimerElapsed(object state)
        {
            try
            {
                // The debug name is set for each tick on the timer's thread and cleared in the
                // finally block.
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                SaveCurrentSnapshotToFile();
            }
            catch (Exception e)
            {
                // Exceptions from the save are logged and not rethrown. An unhandled exception on
                // a timer thread-pool thread would terminate the process.
                trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to save SolraLor snapshot to file because {0}",
                    e);
            }
            finally
            {
                lock (syncLock)
                {
                    // The re-arm sits in the finally block, so a skipped, failed or throwing save
                    // still schedules the next save unless SavePackage has already run.
                    if (!isSyncStopped)
                        syncTimer?.Change(period, Timeout.InfiniteTimeSpan);
                }
                ThreadManager.ClearDebugName();
            }
        }

        #endregion
    }
}
