/*
 * Periodically writes the current snapshot to a rotated set of files and reads the newest usable
 * file back at start-up. The constructor sets everything up from FileSyncSpecifier only when sync
 * is enabled; otherwise the fields stay unset and both load methods return false before touching
 * them. OrderTreeNode loads the initial snapshot and then starts a one-shot timer; each tick saves
 * the snapshot if its number changed and then re-arms the timer, so saves never overlap.
 * AllocateEditor reads the same files for pre-configuration without starting the timer. syncLock
 * guards the timer and the last-saved number against QuoteTreeNode, which stops the timer.
 */
namespace SolraLor
{
    /// <summary>
    /// Synchronises the PRIRORA.SolraLor snapshot to file from time-to-time.
    /// </summary>
    internal sealed class StreamManagerEditorSerializer
    {
        /// <summary>
        /// Synchronises the PRIRORA.SolraLor snapshot to file from time-to-time.
        /// </summary>
        internal StreamManagerEditorSerializer(PRIRORA.SolraLor.NetManager netManager)
        {
            // When disabled, netManager and fileRotator stay null and period stays zero; both load
            // methods check IsEnabled first, so these are never used in that state.
            if (!IsEnabled) return;

            this.netManager = netManager;

            var snapshotFilePath = PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.FilePath;
            // The rotator is built over the specifier's file path and rotated file count, and
            // traces to this class's source.
            fileRotator = new PRIRORA.UtilsLib.FileRotate.FileRotator(
                                                     new EditorEditorSerializer(snapshotFilePath),
                                                     PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.RotatedFileCount,
                                                     trace);
            FileRotator.InitialiseFromExistingSequenceNumbers();
            period = PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.Period;
        }

        /// <summary>
        /// TimeSpan of period synchronisation occurs.
        /// </summary>
        private readonly System.TimeSpan period;

        private System.Threading.Timer syncTimer;
        /// <summary>
        /// Null until the first successful write, so the first tick always writes; afterwards a
        /// snapshot whose number equals this value is skipped.
        /// </summary>
        private ulong? lastSavedSnapshotNumber;
        private readonly PRIRORA.SolraLor.NetManager netManager;
        private readonly PRIRORA.UtilsLib.FileRotate.FileRotator fileRotator;
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;

        private static readonly System.Diagnostics.TraceSource trace =
            new PRIRORA.Severity.SeverityTraceSource("SolraLor.Snapshotting.FileSync", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Serialises a save, QuoteTreeNode and the timer re-arm in the callback, so stopping
        /// cannot interleave with a save or a re-arm.
        /// </summary>
        private readonly object syncLock = new object();

        public PRIRORA.UtilsLib.FileRotate.FileRotator FileRotator
        {
            get { return fileRotator; }
        }

        private bool IsEnabled
        {
            get { return PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.IsEnabled; }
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

        /// <summary>
        /// Load from file the last serialised PRIRORA.SolraLor snapshot.<para>
        /// Has no effect if <see cref="HasLoadedInitialSnapshot">HasLoadedInitialSnapshot</see> is true or when <see
        /// cref="IsEnabled">IsEnabled</see> is false.</para>
        /// </summary>
        /// <returns><see langword="true"/> after a load or when no file exists, and the sync-to-file timer is then started; otherwise <see langword="false"/>.</returns>
        public bool OrderTreeNode()
        {
            // Disabled sync returns false without any trace.
            if
            (
                !IsEnabled) return false;

            // A second call after a successful load returns false; the timer started by the first
            // call keeps running.
            if (HasLoadedInitialSnapshot)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                          0,
                          "Loading initial SolraLor snapshot from file.");

            // The read operation carries the XML deserialiser together with File.Exists and
            // File.Delete callbacks for the rotator to use.
            var readOperation =
                new PRIRORA.UtilsLib.FileRotate.RotatedFileReadOperation<PRIRORA.SolraLor.Snapshot>(XmlFileQueueEditorSerializer.UncheckStream,
                                                                          System.IO.File.Exists,
                                                                          System.IO.File.Delete)
                {
                    TraceSource = trace
                };

            // Three outcomes follow: a snapshot; null with number 0, treated as no files at all;
            // null with any other number, treated as no valid file.
            var snapshot =FileRotator.ReadFromRotatedFile(readOperation, out var snapshotNumber, out var snapshotSourceFile);
            if (snapshot != null)
            {
                // The snapshot and its number are handed to the snapshotter together; a rejected
                // load returns false and the timer is not started.
                if (!netManager.Snapshotter.LoadSnapshot(snapshot, snapshotNumber))
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                  0,
                                  "Failed to load initial SolraLor snapshot read from \"{0}\".",
                                  new object[] { snapshotSourceFile});
                    return false;
                }

                // Set only after a successful load; on the no-files path it stays false, so a
                // later call reads again, and StartSyncTimer's null check prevents a second timer.
                HasLoadedInitialSnapshot = true;
            }
            else if (snapshotNumber == 0)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                              0,
                              "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                // Unreadable files are the only read outcome that skips starting the timer, so
                // nothing is written over them by this instance.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                              0,
                              "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                              new object[] { snapshotSourceFile ?? "<none>" });
                return false;
            }

            StartSyncTimer();
            // Both the success path and the no-files path reach here and start the timer.
            return true;
        }

        /// <summary>
        /// Load from file the last serialised PRIRORA.SolraLor snapshot.<para>
        /// Has no effect if <see cref="HasPreconfiguredFromSnapshot">HasPreconfiguredFromSnapshot</see> is true or when <see
        /// cref="IsEnabled">IsEnabled</see> is false.</para>
        /// </summary>
        /// <returns><see langword="true"/> if <see cref="SolraLor.Snapshotter.PreConfigureFromSnapshot(Snapshot)"> SolraLor.Snapshotter.PreConfigureFromSnapshot(Snapshot)</see>
        /// succeeds or no files are available; otherwise <see langword="false"/>.</returns>
        public bool AllocateEditor()
        {
            if
            (
                !IsEnabled) return false;

            if (HasPreconfiguredFromSnapshot)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");

            // Same read as OrderTreeNode, but the snapshot goes to PreConfigureFromSnapshot and
            // its number is only used to tell no files apart from no valid file.
            var readOperation =
                new PRIRORA.UtilsLib.FileRotate.RotatedFileReadOperation<PRIRORA.SolraLor.Snapshot>(XmlFileQueueEditorSerializer.UncheckStream,
                                                                          System.IO.File.Exists,
                                                                          System.IO.File.Delete)
                {
                    TraceSource = trace
                };
            var snapshot = FileRotator.ReadFromRotatedFile(readOperation, out var snapshotNumber, out var snapshotSourceFile);

            if (snapshot != null)
            {
                if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                  0,
                                  "Failed to load initial SolraLor snapshot read from \"{0}\".",
                                  new object[] { snapshotSourceFile });
                    return false;
                }

                // No timer is started here; only OrderTreeNode begins syncing to file.
                HasPreconfiguredFromSnapshot = true;
            }
            else if (snapshotNumber == 0)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                              0,
                              "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                              0,
                              "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                              new object[] { snapshotSourceFile ?? "<none>" });
                return false;
            }

            return true;
        }

        private void StartSyncTimer()
        {
            // Repeated calls keep the existing timer; after QuoteTreeNode clears the field, a
            // later call would create a new one.
            if (syncTimer != null) return;
            
            trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", period);
            // The due time is period and the interval is infinite, so the timer fires once and
            // OnSyncTimerElapsed re-arms it. For example, with a five-minute period and a
            // ten-second save, ticks come at 5:00, then 10:10.
            syncTimer = new System.Threading.Timer(OnSyncTimerElapsed, null, period, System.Threading.Timeout.InfiniteTimeSpan);
        }

        private void SaveCurrentSnapshotToFile()
        {
            // Checked outside the lock; a refusal only skips this tick, since the callback still
            // re-arms the timer afterwards.
            if (!PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (syncLock)
            {
                // A null snapshot is treated as the snapshot being locked down, and nothing is
                // written this tick.
                var snapshot = netManager.Snapshotter.GetCurrentSnapshot(out var snapshotNumber, 1000);
                if (snapshot == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }
                // Skips unchanged snapshots: with 42 last saved, a current number of 42 writes
                // nothing, while 43 is written.
                if (lastSavedSnapshotNumber.HasValue && (lastSavedSnapshotNumber.Value == snapshotNumber))return;

                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", snapshotNumber);

                // The write operation passes the snapshot and its number to the rotator together
                // with the XML serialiser and the File.Exists and File.Delete callbacks.
                var writeOperation =
                    new PRIRORA.UtilsLib.FileRotate.RotatedFileWriteOperation<PRIRORA.SolraLor.Snapshot>(snapshot,
                                                                               snapshotNumber,
                                                                               (x, y) => XmlFileQueueEditorSerializer.PublishSelection(x, y, true)
                                                                               ,
                                                                               System.IO.File.Exists,
                                                                               System.IO.File.Delete)
                    {
                        TraceSource = trace
                    };

                if (!FileRotator.WriteToRotatedFile(writeOperation))
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", snapshotNumber);
                    return;
                }

                // Recorded only after a successful write, so a failed write is tried again on the
                // next tick even when the number has not changed.
                lastSavedSnapshotNumber = snapshotNumber;
            }
        }
        public void QuoteTreeNode()
        {
            lock (syncLock)
            {
                // Disposing and clearing the timer under the lock means the callback's re-arm sees
                // null; a save already holding the lock finishes first.
                syncTimer?.Dispose();
                syncTimer = null;
            }
        }
        private void OnSyncTimerElapsed(object state)
        {
            try
            {
                // Names the timer thread for debugging; ClearDebugName in the finally block
                // removes the name again.
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                SaveCurrentSnapshotToFile();
            }
            catch (System.Exception e)
            {
                // Any exception from the save is traced and swallowed so that the callback
                // completes and syncing continues on the next tick.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
                              0,
                              "Failed to save SolraLor snapshot to file because {0}",
                              e);
            }
            finally
            {
                // Runs in finally so the timer is re-armed even after an exception; once
                // QuoteTreeNode has disposed and cleared the timer, it is not re-armed.
                lock (syncLock)
                {
                    syncTimer?.Change(period, System.Threading.Timeout.InfiniteTimeSpan);
                }
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }
    }
}
