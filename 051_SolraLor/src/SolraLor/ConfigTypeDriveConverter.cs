/*
 * Loads the persisted configuration snapshot from file and then saves the current snapshot back to
 * file on a timer. The file path, period, rotation count and save permission all come from the
 * FileSyncSpecifier singleton; when no specifier is set, loading and pre-configuring return at
 * once and no timer is created. DeployCommand loads the initial snapshot and starts a one-shot
 * timer. Its callback saves the snapshot when its id differs from the last one loaded or saved,
 * then re-arms itself. ReplacePage only pre-configures from the file, ListMemory disposes the
 * timer under the lock the save uses, and UpdateStub and IncreaseProject are the matching read and
 * write serialisers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.RobustFile;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ConfigTypeDriveConverter
    {
        #region Construction

        internal ConfigTypeDriveConverter(NetManager solraLorManager)
        {
            // When no specifier is set at construction, the manager reference stays null and the
            // period stays zero.
            if (IsEnabled)
            {
                m_solraLorManager = solraLorManager; // Not-owned.
                m_syncPeriod = FileSyncSpecifier.Instance.Period;
            }
        }
        
        #endregion

        #region Properties

        public bool HasLoadedInitialSnapshot
        {
            get => m_hasLoadedInitialSnapshot;
            private set => m_hasLoadedInitialSnapshot = value;
        }

        public bool HasPreconfiguredFromSnapshot
        {
            get => m_hasPreconfiguredFromSnapshot;
            private set => m_hasPreconfiguredFromSnapshot = value;
        }

        #endregion

        #region Methods

        #region Try load initial snapshot

        public void DeployCommand()
        {
            if (!IsEnabled)
            {
                return;
            }

            // A second load is refused with a warning, so the live configuration is not reloaded
            // and no second timer is started.
            if (HasLoadedInitialSnapshot)
            {
                s_traceSource.TraceEvent(
                    TraceEventType.Warning, 0,
                    "Initial snapshot has already been loaded from file.");
                return;
            }

            // Records whether the file was handled without an exception. Periodic saving starts
            // only then, so a file whose read threw is left alone.
            bool hasAttemptedLoad = false;

            if (RobustFile.Exists(FileSyncSpecifier.Instance.FilePath))
            {
                try
                {
                    // UpdateStub is handed to RobustFile.ReadData as the parser for the file's
                    // stream. Any exception that escapes ReadData lands in the catch below.
                    var snapshot = RobustFile.ReadData(
                        FileSyncSpecifier.Instance.FilePath,
                        UpdateStub);

                    if (snapshot != null)
                    {
                        if (m_solraLorManager.Snapshotter.LoadSnapshot(snapshot))
                        {
                            HasLoadedInitialSnapshot = true;
                            // Recording the loaded id lets the timer ticks skip writing until the
                            // configuration has actually changed from what was loaded.
                            m_lastSnapshotId         = m_solraLorManager.Snapshotter.SnapshotId;
                        }
                        else
                        {
                            s_traceSource.TraceEvent(
                                TraceEventType.Warning,
                                0,
                                "Failed to load initial SolraLor snapshot.");
                        }
                    }
                    else
                    {
                        s_traceSource.TraceEvent(
                            TraceEventType.Error,
                            0,
                            "Failed to obtain any valid SolraLor snapshot from file.");
                    }

                    // Set even when the snapshot was null or was rejected, so syncing still starts
                    // and later saves write the current state.
                    hasAttemptedLoad = true;
                }
                catch (Exception ex)
                {
                    s_traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"Failed to read from SolraLor snapshot file: {ex}");

                    s_traceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "Sync to file will not be started.");
                }
            }
            else
            {
                s_traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "No files available for initial SolraLor snapshot load.");

                // A missing file counts as handled, so a first run with no file still starts
                // periodic saving.
                hasAttemptedLoad = true;
            }

            if (hasAttemptedLoad)
            {
                // Whether or not a file was read, we will now start sync to regularly save the SolraLor configuration state to file.
                StartSyncToFile();
            }
        }

        #endregion

        #region Try pre-configure from snapshot

        public void ReplacePage()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (HasPreconfiguredFromSnapshot)
            {
                s_traceSource.TraceEvent(
                    TraceEventType.Warning, 0,
                    "Pre-configuration has already been loaded from file.");
                return;
            }

            // Unlike DeployCommand, this path never starts the timer and leaves m_lastSnapshotId
            // unchanged.
            s_traceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Pre-configuring from SolraLor snapshot.");

            if (RobustFile.Exists(FileSyncSpecifier.Instance.FilePath))
            {
                try
                {
                    var snapshot = RobustFile.ReadData(
                        FileSyncSpecifier.Instance.FilePath,
                        UpdateStub);

                    if (snapshot != null)
                    {
                        if (m_solraLorManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
                        {
                            // Only a successful pre-configuration sets the flag, so a later call
                            // may try again after a failure.
                            HasPreconfiguredFromSnapshot = true;
                        }
                        else
                        {
                            s_traceSource.TraceEvent(
                                TraceEventType.Warning,
                                0,
                                "Failed to pre-configure from initial SolraLor snapshot.");
                        }
                    }
                    else
                    {
                        s_traceSource.TraceEvent(
                            TraceEventType.Error,
                            0,
                            "Failed to obtain any valid SolraLor snapshot from file.");
                    }
                }
                catch (Exception ex)
                {
                    s_traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"Failed to read from SolraLor snapshot file: {ex}");
                }
            }
            else
            {
                s_traceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "No files available for initial SolraLor snapshot load.");
            }
        }

        #endregion

        #region Read Snapshot from Stream

        public static Snapshot UpdateStub(Stream snapshotStream)
        {
            Snapshot snapshot;

            // Uses the same DataContractSerializer type as IncreaseProject, so files written by
            // one can be read by the other.
            var serializer = new DataContractSerializer(typeof(Snapshot));

            try
            {
                snapshot = (Snapshot)serializer.ReadObject(snapshotStream);
            }
            catch (Exception ex)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, $"Failed to read snapshot with {ex}");
                // Any deserialisation failure is logged with its detail and rethrown as
                // FileCorruptException, as is a null result below. Content that parses but fails
                // SnapshotValidator throws DataInvalidException instead.
                throw new FileCorruptException();
            }

            if (snapshot == null)
            {
                throw new FileCorruptException();
            }

            return snapshot is Snapshot && SnapshotValidator.RunValidation(snapshot) ?
                snapshot :
                throw new DataInvalidException();
        }

        #endregion
        
        #endregion

        #region Private

        #region Properties

        /// <summary>
        /// Read from the singleton on every access rather than cached.
        /// </summary>
        private static bool IsEnabled => FileSyncSpecifier.Instance.IsEnabled;

        #endregion
        
        #region Methods

        #region Sync

        #region Start Sync
        private void StartSyncToFile()
        {
            // Any existing timer, including one already disposed by ListMemory, blocks a second
            // start, because m_timer is never reset to null.
            if (m_timer != null)
            {
                return;
            }

            s_traceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Starting SolraLor snapshot sync timer with duration {0}.",
                m_syncPeriod);

            // The due time is the period and the repeat is infinite, so the timer fires once.
            // SyncTimerCallback re-arms it after each save, so saves never overlap even when one
            // takes longer than the period.
            m_timer = new Timer(SyncTimerCallback, null, m_syncPeriod, Timeout.InfiniteTimeSpan);
        }
        #endregion

        #region Save Current Snapshot
        private void SaveCurrentSnapshotToFileIfNotLastSaved()
        {
            // Checked before taking m_syncLock. A refusal only skips this tick; the callback still
            // re-arms the timer.
            if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
            {
                s_traceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }

            lock (m_syncLock)
            {
                // A null result skips this tick. The id returned alongside the snapshot decides
                // below whether anything has changed.
                var snapshot = m_solraLorManager.Snapshotter.GetCurrentSnapshot(out ulong idOfCurrentySnapshot, 1000);

                if (snapshot == null)
                {
                    s_traceSource.TraceEvent(
                        TraceEventType.Warning,
                        0, 
                        "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                    return;
                }

                if (!SnapshotValidator.RunValidation(snapshot))
                {
                    s_traceSource.TraceEvent(
                        TraceEventType.Warning,
                        0, 
                        "SolraLor snapshot is invalid; sync-to-file can not be undertaken.");
                    return;
                }

                // Example: if the last load or save recorded id 7 and the current snapshot still
                // has id 7, nothing is written; once it becomes 8, the file is written again. A
                // null m_lastSnapshotId always leads to a write.
                if (m_lastSnapshotId.HasValue && m_lastSnapshotId.Value == idOfCurrentySnapshot)
                {
                    return;
                }

                s_traceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Saving SolraLor snapshot to file.");

                try
                {
                    // RobustFile gets the rotation count from the specifier and a callback that
                    // serialises the snapshot into the stream it opens.
                    RobustFile.WriteData(
                        FileSyncSpecifier.Instance.FilePath,
                        FileSyncSpecifier.Instance.RotatedFileCount,
                        snapshotStream => IncreaseProject(snapshotStream, snapshot));

                    // Updated only after WriteData returns, so a failed write keeps the old id and
                    // the next tick tries again.
                    m_lastSnapshotId = idOfCurrentySnapshot;
                }
                catch(Exception ex)
                {
                    s_traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to save SolraLor snapshot to file: {0}",
                        ex);
                }
            }
        }
        #endregion

        #region Write Snapshot to Stream
        public static void IncreaseProject(Stream snapshotStream, Snapshot snapshot)
        {
            var serializer = new DataContractSerializer(typeof(Snapshot));
            serializer.WriteObject(snapshotStream, snapshot);
        }
        #endregion

        #region Stop Sync
        public void ListMemory()
        {
            // Taking m_syncLock makes disposal wait for any save in progress to finish instead of
            // cutting it off.
            lock (m_syncLock)
            {
                var timer = m_timer;
                if (timer == null)
                {
                    return;
                }

                // m_timer still refers to the disposed timer, so StartSyncToFile will not create a
                // new one, and the callback's Change throws ObjectDisposedException, which it
                // catches.
                timer.Dispose();
            }
        }
        #endregion

        #region Sync Timer Callback
        private void SyncTimerCallback(object state)
        {
            try
            {
                // Names the timer thread for the length of the save; ClearDebugName in the finally
                // block removes the name.
                ThreadManager.AddAndSetDebugName(
                    "SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");

                SaveCurrentSnapshotToFileIfNotLastSaved();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that the finally block still re-arms the
                // timer.
                s_traceSource.TraceEvent(
                    TraceEventType.Error,
                    0, 
                    "Failed to save SolraLor snapshot to file because {0}",
                    ex);
            }
            finally
            {
                try
                {
                    // Because the timer is re-armed after each save instead of repeating, each
                    // period is measured from the end of the previous save.
                    m_timer?.Change(m_syncPeriod, Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                    // Sync has been stopped; the timer stays disposed.
                }

                ThreadManager.ClearDebugName();
            }
        }
        #endregion
        #endregion
        #endregion

        #region Fields

        #region Private static read-only

        /// <summary>
        /// Shared by all instances and created with SourceLevels.Information.
        /// </summary>
        private static readonly TraceSource s_traceSource = new SeverityTraceSource(
            "SolraLor.Snapshotting.FileSync",
            SourceLevels.Information);

        #endregion

        #region Private read-only

        /// <summary>
        /// Copied from the specifier at construction, so later changes to the specifier's period do
        /// not affect a running timer.
        /// </summary>
        private readonly TimeSpan m_syncPeriod;
        private readonly object m_syncLock = new object();

        #endregion


        #region Private read-write

        private Timer m_timer;
        /// <summary>
        /// Null until an initial load succeeds or a save completes. After that it holds the id of
        /// the snapshot last known to match the file.
        /// </summary>
        private ulong? m_lastSnapshotId;

        private readonly NetManager m_solraLorManager;
        #endregion

        #region Private
        private bool m_hasLoadedInitialSnapshot;
        private bool m_hasPreconfiguredFromSnapshot;
        #endregion
        #endregion
        #endregion
    }
}
