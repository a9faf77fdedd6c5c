/*
 * Keeps a Snapshot in step with a set of rotated files. The constructor builds a FileRotator from
 * an optionally imported ISpecifiesFileSync. CloneWindow or FreeMenu then read the newest snapshot
 * back through ResourceSettingsActivityService.IncreaseAction, and CloneWindow also starts a
 * one-shot timer. Each tick saves the snapshotter's current snapshot through
 * ResourceSettingsActivityService.LoadActivity, unless its sequence number matches the last one
 * saved, and then rearms the timer for another period. The save and PublishContext, which disposes
 * the timer, share syncLock. With no specifier imported, the service stays disabled and both load
 * methods return false at once.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// File synchroniser for <see cref="Snapshot">Snapshot</see> objects.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class AddinStreamActivityService
    {
        /// <summary>
        /// One trace source shared by all instances, handed to the rotator and to every read and
        /// write operation so their messages appear under one name.
        /// </summary>
        private static readonly TraceSource Trace = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

        /// <summary>
        /// Stays null, like snapshotter and fileRotator, when no specifier is imported; every path
        /// that uses them first passes an isEnabled check or is only reached after one.
        /// </summary>
        private readonly ISpecifiesFileSync fileSyncSpecifier;
        private readonly Snapshotter snapshotter;
        private readonly FileRotator fileRotator;
        private readonly TimeSpan period;
        private readonly Boolean isEnabled;
        private readonly Object syncLock = new object();
        /// <summary>
        /// Created at most once by StartSyncTimer and never reset to null, so the disposal done by
        /// PublishContext is final.
        /// </summary>
        private Timer syncTimer;
        /// <summary>
        /// Null until the first successful write, so the first tick always saves; afterwards each
        /// new sequence number is compared with it to skip unchanged snapshots.
        /// </summary>
        private UInt64? lastSavedSequenceNumber;
        /// <summary>
        /// Each flag is set only after the snapshotter accepts a snapshot, so a failed or empty
        /// load leaves it false and the method may be called again.
        /// </summary>
        private Boolean hasLoadedInitialSnapshot;
        private Boolean hasPreconfiguredFromSnapshot;

        /// <summary>
        /// Built by MEF as a shared part; AllowDefault lets composition succeed with no
        /// ISpecifiesFileSync export, in which case the specifier arrives as null.
        /// </summary>
        [ImportingConstructor]
        private AddinStreamActivityService(
            [Import(AllowDefault = true)]
            ISpecifiesFileSync fileSyncSpecifier,
            Snapshotter snapshotter)
        {
            // Without a specifier the fields keep their defaults: isEnabled stays false and the
            // other fields stay null, which disables the whole service.
            if (fileSyncSpecifier == null)
            {
                return;
            }

            this.isEnabled = true;
            this.fileSyncSpecifier = fileSyncSpecifier;
            this.snapshotter = snapshotter;
            // The rotator keeps RotatedFileCount files based on FilePath and is handed
            // IncreaseAction, the same reader the loads use, before any read or write happens.
            this.fileRotator = new FileRotator(new ProjectProviderActivityService(fileSyncSpecifier.FilePath), fileSyncSpecifier.RotatedFileCount, Trace);
            this.fileRotator.InitialiseFromExistingSequenceNumbers(ResourceSettingsActivityService.IncreaseAction);
            this.period = fileSyncSpecifier.Period;
        }

        public FileRotator FormatXmlFile
        {
            get
            {
                return this.fileRotator;
            }
        }

        public Boolean BuildBitmap
        {
            get
            {
                return this.isEnabled;
            }
        }

        public Boolean HasLoadedInitialSnapshot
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

        public Boolean HasPreconfiguredFromSnapshot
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

        /// <summary>
        /// Loads the newest snapshot into the snapshotter together with its sequence number, then
        /// starts periodic saving; returns false and leaves the timer off when disabled, already
        /// loaded, rejected by the snapshotter, or when the read gives no snapshot with a nonzero
        /// sequence number.
        /// </summary>
        public Boolean CloneWindow()
        {
            if (!this.BuildBitmap)
            {
                return false;
            }


            // After one successful load, later calls only warn and return false.
            if (this.HasLoadedInitialSnapshot)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
                return false;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "Loading initial SolraLor snapshot from file.");

            UInt64 sequenceNumber;
            String filePath;
            Snapshot snapshot;
            // The read operation is disposed as soon as the read ends, so its FilePath is copied
            // out first for the messages below.
            using (RotatedFileReadOperation<Snapshot> readOperation = new RotatedFileReadOperation<Snapshot>(ResourceSettingsActivityService.IncreaseAction) { TraceSource = Trace })
            {
                snapshot = this.fileRotator.ReadFromRotatedFile(readOperation, out sequenceNumber);
                filePath = readOperation.FilePath;
            }

            if (snapshot != null)
            {
                if (!this.snapshotter.LoadSnapshot(snapshot, sequenceNumber))
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                    return false;
                }

                this.HasLoadedInitialSnapshot = true;
            }
            else if (sequenceNumber == 0)
            {
                // A null snapshot with sequence number zero is logged as no files at all and still
                // counts as success, so saving starts from an empty history.
                Trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                // A null snapshot with a nonzero sequence number is treated as failure: the method
                // returns false and the timer stays off.
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
                return false;
            }


            // Also reached after an empty load, which leaves the flag false; a second CloneWindow
            // call then still produces only one timer, because StartSyncTimer ignores it.
            this.StartSyncTimer();
            return true;

        }

        /// <summary>
        /// Follows the same read path as CloneWindow, but passes the snapshot to
        /// PreConfigureFromSnapshot without a sequence number and never starts the timer; its own
        /// flag makes it independent of CloneWindow, so each can succeed once.
        /// </summary>
        public Boolean FreeMenu()
        {
            if (!this.BuildBitmap)
            {
                return false;
            }

            if (this.HasPreconfiguredFromSnapshot)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
                return false;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor snapshot.");

            UInt64 sequenceNumber;
            String filePath;
            Snapshot snapshot;
            using (RotatedFileReadOperation<Snapshot> readOperation = new RotatedFileReadOperation<Snapshot>(ResourceSettingsActivityService.IncreaseAction) { TraceSource = Trace })
            {
                snapshot = this.fileRotator.ReadFromRotatedFile(readOperation, out sequenceNumber);
                filePath = readOperation.FilePath;
            }

            if (snapshot != null)
            {
                if (!this.snapshotter.PreConfigureFromSnapshot(snapshot))
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                    return false;
                }

                this.HasPreconfiguredFromSnapshot = true;
            }
            else if (sequenceNumber == 0)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Creates a one-shot timer, due after period with an infinite repeat interval, so the next
        /// tick is scheduled only by OnSyncTimerElapsed once a save finishes, and saves never
        /// overlap.
        /// </summary>
        private void StartSyncTimer()
        {
            if (this.syncTimer != null)
            {
                return;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "Starting SolraLor snapshot sync timer with duration {0}.", this.period);
            this.syncTimer = new Timer(this.OnSyncTimerElapsed, null, this.period, Timeout.InfiniteTimeSpan);
        }

        private void SaveCurrentSnapshotToFile()
        {
            // Checked before taking the lock, so a refusal skips this tick without holding up
            // PublishContext.
            if (!this.fileSyncSpecifier.MaySyncToFileNow)
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (syncLock)
            {
                UInt64 sequenceNumber;
                // 1000 is passed to GetCurrentSnapshot; a null result is logged as locked-down and
                // the tick ends without touching lastSavedSequenceNumber.
                Snapshot snapshot = this.snapshotter.GetCurrentSnapshot(out sequenceNumber, 1000);
                if (snapshot == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }

                // Example: after saving sequence 7, a tick that reads 7 again writes nothing,
                // while a tick that reads 8 writes it and records 8.
                if (this.lastSavedSequenceNumber.HasValue && this.lastSavedSequenceNumber.Value == sequenceNumber)
                {
                    return;
                }

                Trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);
                // The writer calls LoadActivity with truncateFile true, which opens with
                // FileMode.Create and overwrites an existing file rather than failing as CreateNew
                // would; a reader using the load deserialiser is supplied alongside it.
                using (RotatedFileWriteOperation<Snapshot> writeOperation = new RotatedFileWriteOperation<Snapshot>(snapshot, (s, p) => ResourceSettingsActivityService.LoadActivity(s, p, true), sequenceNumber) { TraceSource = Trace })
                using (RotatedFileReadOperation<Snapshot> readOperation = new RotatedFileReadOperation<Snapshot>(ResourceSettingsActivityService.IncreaseAction) { TraceSource = Trace })
                {
                    if (!this.fileRotator.WriteToRotatedFile(writeOperation, readOperation))
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
                        return;
                    }
                }

                // Recorded only after WriteToRotatedFile reports success, so a failed write is
                // attempted again on the next tick.
                this.lastSavedSequenceNumber = sequenceNumber;
            }
        }
        /// <summary>
        /// Disposes the timer under syncLock, so it waits for a save already inside its locked
        /// section; the field is not cleared, so the pending rearm in OnSyncTimerElapsed hits
        /// ObjectDisposedException and ticking stops there; with no timer it does nothing.
        /// </summary>
        public void PublishContext()
        {
            lock (syncLock)
            {
                if (this.syncTimer != null)
                {
                    this.syncTimer.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; every exception is logged and swallowed so the finally
        /// block always runs and rearms the timer.
        /// </summary>
        private void OnSyncTimerElapsed(Object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                this.SaveCurrentSnapshotToFile();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex);
            }
            finally
            {
                if (this.syncTimer != null)
                {
                    try
                    {
                        // Rearms for exactly one more period, keeping ticks strictly one after
                        // another.
                        this.syncTimer.Change(period, Timeout.InfiniteTimeSpan);
                    }
                    catch (ObjectDisposedException)
                    {
                        // PublishContext has disposed the timer; syncing has stopped.
                    }
                }

                // Removes the debug name set at the start, since pool threads are reused for other
                // work.
                ThreadManager.ClearDebugName();
            }
        }
    }
}
