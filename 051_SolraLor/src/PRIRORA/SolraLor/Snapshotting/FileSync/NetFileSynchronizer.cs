/*
 * Periodically writes the current SolraLor snapshot to a set of rotated files and reads a snapshot
 * back from them at startup. The constructor does nothing when file sync is disabled; otherwise it
 * builds the FileRotator from the specifier's path and rotated-file count. LoadInitialSnapshot and
 * Start each read from the rotated files and pass the result to the snapshotter, but only
 * LoadInitialSnapshot starts the timer. The timer fires once per arming: its callback saves under
 * syncLock and then re-arms it. AddXmlFile disposes the timer under the same lock, and
 * savedSequenceNumber lets a save be skipped when nothing has changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor.Snapshotting.FileSync
{
    /// <summary>
    /// Tool for synchronising SolraLor snapshot to file at regular intervals
    /// </summary>
    internal sealed class NetFileSynchronizer
    {
        /// <summary>
        /// Shared by this class, the FileRotator and every rotated-file read and write operation,
        /// so all file-sync tracing goes to one source.
        /// </summary>
        private static readonly TraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

        /// <summary>
        /// Gets the file rotator
        /// </summary>
        public FileRotator FileRotator
        {
            get
            {
                return fileRotator;
            }
        }

        /// <summary>
        /// Read from the specifier on every call rather than stored, and checked at the top of each
        /// public method before netManager or fileRotator is used.
        /// </summary>
        private bool IsEnabled
        {
                get { return FileSyncSpecifier.Instance.IsEnabled; }
        }

        /// <summary>
        /// Interval at which to save snapshot
        /// </summary>
        private readonly TimeSpan period;

        /// <summary>
        /// The timer being used
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Gets whether or not the snapshot was loaded
        /// </summary>
        public bool HasLoadedInitialSnapshot
        {
            get
            {
                return hasLoadedInitialSnapshot;
            }
            private set
            {
                hasLoadedInitialSnapshot = value;
            }
        }

        /// <summary>
        /// Gets whether or not the pre-configured was executed
        /// </summary>
        public bool HasPreconfiguredFromSnapshot
        {
            get
            {
                return hasPreconfiguredFromSnapshot;
            }
            private set
            {
                hasPreconfiguredFromSnapshot = value;
            }
        }




        /// <summary>
        /// Sequence number of snapshot currently saved to file, or <see langword="null"/> if none.
        /// </summary>
        private Nullable<ulong> savedSequenceNumber;

        /// <summary>
        /// SolraLor container
        /// </summary>
        private readonly SolraLor.NetManager netManager;

        private readonly FileRotator fileRotator;
        private readonly object syncLock = new object();

        /// <summary>
        /// Set only after the snapshotter accepts a snapshot, so a failed or empty load still
        /// allows another attempt.
        /// </summary>
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;

        /// <summary>
        /// When disabled, netManager and fileRotator stay null and period stays zero; the public
        /// methods return false before touching them.
        /// </summary>
        internal NetFileSynchronizer(SolraLor.NetManager netManager)
        {
            if (!IsEnabled)
                return;
                this.netManager = netManager;

                fileRotator = new FileRotator(new SequencedFilePathComposer(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount, NetFileSynchronizer.traceSource);
                FileRotator.InitialiseFromExistingSequenceNumbers();
                period = FileSyncSpecifier.Instance.Period;
            
        }

        /// <summary>
        /// Loads the initial snapshot from file if one is available
        /// </summary>
        public bool LoadInitialSnapshot()
        {
            if (!IsEnabled)
                return false;

            if (HasLoadedInitialSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");



            SolraLor.Snapshot snapshot;
            ulong seqNr;
            string filePath;

            // The reader is given Load, File.Exists and File.Delete as delegates and reports the
            // sequence number and path it used. A null snapshot with seqNr 0 means there were no
            // files; a null snapshot with any other seqNr means files existed but none gave a
            // valid snapshot.
            snapshot = FileRotator.ReadFromRotatedFile(new RotatedFileReadOperation<SolraLor.Snapshot>(SnapshotSerialiser.Load,
                File.Exists,
                File.Delete)
                {
                    TraceSource = traceSource
                }, out seqNr, out filePath);




            if (snapshot != null)
            {
                // On rejection the method returns before StartTimer, so no periodic saving begins
                // and HasLoadedInitialSnapshot stays false.
                if (!netManager.Snapshotter.LoadSnapshot(snapshot))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                    return false;
                }
                HasLoadedInitialSnapshot = true;
            }
            else if (seqNr == 0)
                traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
                return false;
            }
            
            // Reached both after a successful load and when no files exist, so saving can begin on
            // a fresh install; the two failure paths return before this.
            StartTimer();

            // Returns true both after loading and when there were no files to read.
            return true;
        }

        /// <summary>
        /// Pre-configures SolraLor with the initial snapshot from file if one is available
        /// </summary>
        public bool Start()
        {
            if (!IsEnabled)
                return false;

            if (HasPreconfiguredFromSnapshot)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");



            SolraLor.Snapshot snapshot;
            ulong seqNr;
            string filePath;

            // Same three-way read as LoadInitialSnapshot, but the snapshot goes to
            // PreConfigureFromSnapshot and the timer is never started here.
            snapshot = FileRotator.ReadFromRotatedFile(new RotatedFileReadOperation<SolraLor.Snapshot>(SnapshotSerialiser.Load,
                File.Exists,
                File.Delete)
            {
                TraceSource = traceSource
            }, out seqNr, out filePath);




            if (snapshot != null)
            {
                if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                    return false;
                }
                HasPreconfiguredFromSnapshot = true;
            }
            else if (seqNr == 0)
                traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the timer if it hasn't allready been done
        /// </summary>
        private void StartTimer()
        {
            // Makes repeated calls harmless: a timer that already exists is left running on its
            // own schedule.
            if (timer != null)
                return;

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", period);
            // A due time of period with an infinite repeat interval fires only once;
            // OnTimerElapsed re-arms it after each save, so saves never overlap. For example, with
            // a 30-second period and a 5-second save, the next save starts about 35 seconds after
            // the previous one began.
            timer = new Timer(OnTimerElapsed, null, period, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Writes the current SolraLor snapshot to file
        /// </summary>
        private void SaveCurrentSnapshotToFile()
        {
            // Checked before taking the lock, so a refused sync costs nothing and never waits on
            // AddXmlFile.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (syncLock)
            {
                // Get current snapshot
                ulong seqNr;
                // A null result is treated as the snapshot being locked down; this run is skipped
                // and the timer still re-arms.
                Snapshot snapshot = netManager.Snapshotter.GetCurrentSnapshot(out seqNr, 1000);
                if (snapshot == null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }

                // Return if last snapshot copy still written with no changes
                if (savedSequenceNumber.HasValue && savedSequenceNumber.Value == seqNr)
                    return;

                // Reaching this point means the sequence number differs from the last one written.
                // For example, with 7 saved, a current 7 returns early and a current 8 is written.
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", seqNr);

                // Write to alternating file
                var writeOp = new RotatedFileWriteOperation<Snapshot>(snapshot, seqNr, (snapshotToWrite, path) => SnapshotSerialiser.Save(snapshotToWrite, path, true), File.Exists, File.Delete)
                {
                    TraceSource = traceSource
                };

                // On failure savedSequenceNumber keeps its old value, so the next timer run tries
                // the same sequence number again.
                if (!FileRotator.WriteToRotatedFile(writeOp))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", seqNr);
                    return;
                }

                // Recorded only after a successful write, which is what lets unchanged snapshots
                // be skipped later.
                savedSequenceNumber = seqNr;
            }
        }

        /// <summary>
        /// Disposes the timer
        /// </summary>
        public void AddXmlFile()
        {
            // Sharing syncLock with the save means disposal waits for any write in progress to
            // finish.
            lock (syncLock)
            {
                Timer timer = this.timer;
                if (timer == null)
                    return;

                // The field is not cleared, so a callback already running still sees the disposed
                // timer; the ObjectDisposedException its re-arm throws is swallowed.
                timer.Dispose();
            }
        }

        /// <summary>
        /// Callback for timer
        /// </summary>
        private void OnTimerElapsed(object state)
        {
            try
            {
                // The callback runs on a thread-pool thread; the debug name set here is cleared in
                // the finally block.
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                SaveCurrentSnapshotToFile();
            }
            catch (Exception e)
            {
                // Catching everything matters because an unhandled exception in a
                // System.Threading.Timer callback ends the process; a failed save is only traced.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", e);
            }
            finally
            {
                try
                {
                    // Re-arming in finally keeps saves running after a failed or skipped run, and
                    // the empty catch covers the case where AddXmlFile has disposed the timer.
                    timer?.Change(period, Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                }
                ThreadManager.ClearDebugName();
            }
        }
    }
}
