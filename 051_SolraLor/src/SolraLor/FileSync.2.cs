/*
 * Persists the net manager's snapshot to a set of rotated files and reads it back at startup.
 * LoadInitialSnapshot reads a snapshot through the file rotator and hands it, with its sequence
 * number, to the snapshotter. On success, or when there are no files, it starts a one-shot timer.
 * Each tick saves the current snapshot under syncLock and then re-arms the timer.
 * PreConfigureFromSnapshot follows the same read path but starts no timer. lastSavedSequenceNumber
 * is kept across ticks so an unchanged snapshot is not written again, and StopSyncTimer ends the
 * cycle.
 */
namespace SolraLor;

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
/// Keeps the SolraLor snapshot on disk through a set of rotated files. When the specifier disables
/// file sync at construction, every field stays unset and each public method returns false straight
/// away.
/// </summary>
internal sealed class FileSync
{
    /// <summary>
    /// Static, so it is shared by every instance; it is also handed to the file rotator and to each
    /// read and write operation so their events land in the same source.
    /// </summary>
    private static readonly TraceSource Tracer = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);
    /// <summary>
    /// Gap between the end of one save and the start of the next, because the timer is one-shot and
    /// only re-armed after a tick finishes, not a fixed rate.
    /// </summary>
    private readonly TimeSpan syncPeriod;
    private readonly NetManager netManager;
    /// <summary>
    /// Guards syncTimer and lastSavedSequenceNumber. It is taken by the save, by StopSyncTimer and
    /// by the re-arm step, so stopping cannot interleave with re-arming.
    /// </summary>
    private readonly object syncLock = new object();
    private readonly FileRotator fileRotator;
    private bool hasLoadedInitialSnapshot;
    private bool hasPreconfiguredFromSnapshot;
    /// <summary>
    /// Null until StartSyncTimer runs and again after StopSyncTimer; the re-arm step keys off this
    /// null.
    /// </summary>
    private Timer syncTimer;
    /// <summary>
    /// Null until the first successful write, so the first tick always writes. A failed write
    /// leaves it unchanged, so the next tick tries again.
    /// </summary>
    private ulong? lastSavedSequenceNumber;

    internal FileSync(NetManager netManager)
    {
        // When disabled, netManager and fileRotator stay null, so every method that uses them has
        // to test IsEnabled first.
        if (IsEnabled)
        {
            this.netManager = netManager;
            fileRotator = new FileRotator(new BookmarkInfo(PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.FilePath), PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.RotatedFileCount, Tracer);
            FileRotator.InitialiseFromExistingSequenceNumbers();
            syncPeriod = PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.Period;
        }
    }

    public FileRotator FileRotator => fileRotator;

    /// <summary>
    /// Read from the specifier singleton on every call rather than stored at construction.
    /// </summary>
    private bool IsEnabled => PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.IsEnabled;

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
    /// Returns true when a snapshot was loaded or no file existed. It returns false when disabled,
    /// already loaded, rejected by the snapshotter, or when files existed but none was valid. Only
    /// success sets the flag, so any false result other than "already loaded" allows another
    /// attempt.
    /// </summary>
    public bool LoadInitialSnapshot()
    {
        if (!IsEnabled)
        {
            return false;
        }

        if (HasLoadedInitialSnapshot)
        {
            Tracer.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
            return false;
        }

        Tracer.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
        var readOperation = new RotatedFileReadOperation<Snapshot>(PaneProvider.ChangeOptions, File.Exists, File.Delete) { TraceSource = Tracer };
        var operation = readOperation;
        // A null snapshot with sequence number 0 is taken to mean no file was present. Any other
        // number means files existed but none produced a snapshot, which stops the timer from
        // starting.
        var snapshot = FileRotator.ReadFromRotatedFile(operation, out var sequenceNumber, out var filePath);
        if (snapshot != null)
        {
            // If the snapshotter refuses the snapshot, the flag stays false and no sync timer
            // starts.
            if (!netManager.Snapshotter.LoadSnapshot(snapshot, sequenceNumber))
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                return false;
            }

            HasLoadedInitialSnapshot = true;
        }
        else
        {
            if (sequenceNumber == 0UL)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                Tracer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    filePath ?? "<none>");
                return false;
            }
        }

        // True both after loading and when there were no files to read.
        StartSyncTimer();
        return true;
    }

    /// <summary>
    /// The snapshot goes to the snapshotter's pre-configuration without its sequence number, and no
    /// timer starts. Its own flag guards repeat calls independently of HasLoadedInitialSnapshot.
    /// </summary>
    public bool PreConfigureFromSnapshot()
    {
        if (!IsEnabled)
        {
            return false;
        }

        if (HasPreconfiguredFromSnapshot)
        {
            Tracer.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
            return false;
        }

        Tracer.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
        var readOperation = new RotatedFileReadOperation<Snapshot>(PaneProvider.ChangeOptions, File.Exists, File.Delete)
                     {
                         TraceSource = Tracer
                     };
        var operation = readOperation;
        var snapshot = FileRotator.ReadFromRotatedFile(operation, out var sequenceNumber, out var filePath);
        if (snapshot != null)
        {
            if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
                return false;
            }

            HasPreconfiguredFromSnapshot = true;
        }
        else
        {
            if (sequenceNumber == 0UL)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                Tracer.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    filePath ?? "<none>");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Repeat calls do nothing once a timer exists. The first tick comes after syncPeriod, and the
    /// infinite period makes it fire once until re-armed.
    /// </summary>
    private void StartSyncTimer()
    {
        if (syncTimer != null)
        {
            return;
        }

        Tracer.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", syncPeriod);
        syncTimer = new Timer(OnSyncTimerElapsed, null, syncPeriod, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// MaySyncToFileNow is checked outside the lock. A refused tick writes nothing, but the timer
    /// is still re-armed afterwards.
    /// </summary>
    private void SaveCurrentSnapshotToFile()
    {
        if (!PRIRORA.SolraLor.Snapshotting.FileSyncSpecifier.Instance.MaySyncToFileNow)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
            return;
        }

        lock (syncLock)
        {
            // A null result skips this tick without touching lastSavedSequenceNumber.
            var snapshot = netManager.Snapshotter.GetCurrentSnapshot(out var sequenceNumber, 1000);
            if (snapshot == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
                return;
            }

            // Skips a write when nothing changed: with 42 saved and 42 current, nothing is
            // written; with 43 current, the snapshot is written.
            if (lastSavedSequenceNumber.HasValue && lastSavedSequenceNumber.Value == sequenceNumber)
            {
                return;
            }

            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);
            // The operation carries the snapshot, its sequence number and the delegate that writes
            // it to a given path; the rotator chooses the path.
            var writeOperation = new RotatedFileWriteOperation<Snapshot>(
                                              snapshot,
                                              sequenceNumber,
                                              (toSave, path) => PaneProvider.BatchBuildPackage(toSave, path, true),
                                              File.Exists,
                                              File.Delete) {
                                                  TraceSource = Tracer
                                              };
            var operation = writeOperation;
            if (!FileRotator.WriteToRotatedFile(operation))
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
                return;
            }

            // Recorded only after a successful write, so a failure is retried on a later tick.
            lastSavedSequenceNumber = sequenceNumber;
        }
    }

    /// <summary>
    /// Nulling the field under the lock means a tick already in progress finds null in its finally
    /// block and does not re-arm. Calling this with no timer running just leaves the field null.
    /// </summary>
    public void StopSyncTimer()
    {
        lock (syncLock)
        {
            ((IDisposable)syncTimer)?.Dispose();
            syncTimer = null;
        }
    }

    /// <summary>
    /// Runs on a timer thread. Every exception from the save is caught and traced, so none escapes
    /// the callback. The debug name is set and cleared on each tick.
    /// </summary>
    private void OnSyncTimerElapsed(object state)
    {
        try
        {
            PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
            SaveCurrentSnapshotToFile();
        }
        catch (Exception exception)
        {
            Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", exception);
        }
        finally
        {
            // Re-arms in finally so that an exception does not stop periodic saving. Once the timer
            // is stopped the field is null, so disposal ends this chain.
            lock (syncLock)
            {
                syncTimer?.Change(syncPeriod, Timeout.InfiniteTimeSpan);
            }
            PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
        }
    }
}
