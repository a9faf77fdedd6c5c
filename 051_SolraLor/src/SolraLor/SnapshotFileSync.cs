/*
 * Keeps a file copy of the network snapshot. At startup it can read the file once to load state or
 * to pre-configure from it. It then saves the current snapshot periodically through a one-shot
 * timer that re-arms itself after each run. Reads go through RobustFile with ReadSnapshot, which
 * deserializes, validates and turns failures into exceptions. Writes go through WriteSnapshot
 * under syncLock and skip any snapshot whose ID equals the last one stored. Only
 * LoadInitialSnapshot starts the timer, when reading did not throw, and StopSyncTimer stops it
 * under the same lock as the save path.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.TalbeVik.RobustFile;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
  internal sealed class SnapshotFileSync
  {
    /// <summary>
    /// Serializes saving with StopSyncTimer and with the re-arm in OnSyncTimer.
    /// </summary>
    private readonly object syncLock = new object ();

    private readonly TimeSpan syncPeriod;

    private Timer syncTimer;

    /// <summary>
    /// Holds the ID of the snapshot last loaded or written, and stays null until then, so the first
    /// save always writes. For example, if the loaded ID is 5, a timer run that sees 5 does not
    /// write, while one that sees 6 writes and then stores 6.
    /// </summary>
    private ulong? lastSavedSnapshotId;

    private readonly NetManager netManager;

    private bool hasLoadedInitialSnapshot;

    private bool hasPreconfiguredFromSnapshot;

    internal SnapshotFileSync (NetManager netManager)
    {
      // When the feature is disabled, netManager and syncPeriod keep their defaults. The load and
      // pre-configure methods check IsEnabled before using them, and nothing else starts the
      // timer.
      if (IsEnabled)
      {
        this.netManager = netManager;
        this.syncPeriod =
          Snapshotting.FileSyncSpecifier.Instance.Period;
      }
    }

    private static readonly TraceSource trace =
      new SeverityTraceSource ("SolraLor.Snapshotting.FileSync",
                                     SourceLevels.Information);

    private bool IsEnabled
    {
      get
      {
        return Snapshotting.FileSyncSpecifier.Instance.IsEnabled;
      }
    }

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

    public void LoadInitialSnapshot ()
    {
      if (!IsEnabled)
        return;

      if (HasLoadedInitialSnapshot)
      {
        trace.TraceEvent (
          TraceEventType.Warning, 0,
          "Initial snapshot has already been loaded from file.");
        return;
      }

      // This stays false only when reading the file throws, and then the timer is not started. A
      // missing file, a null snapshot or a load that Snapshotter rejects still start it.
      bool didLoad = false;
      if (RobustFile.Exists (
        Snapshotting.FileSyncSpecifier.Instance.FilePath))
        try
        {
          Snapshot snapshot =
            RobustFile.ReadData (
              Snapshotting.FileSyncSpecifier.Instance.FilePath,
              ReadSnapshot);

          if (snapshot != null)
          {
            if (netManager.Snapshotter.LoadSnapshot (snapshot))
            {
              HasLoadedInitialSnapshot = true;
              // Recording the loaded ID stops the first timer run from writing the same snapshot
              // straight back.
              lastSavedSnapshotId =
                netManager.Snapshotter.SnapshotId;
            }
            else
              trace.TraceEvent (
                TraceEventType.Warning, 0,
                "Failed to load initial SolraLor snapshot.");
          }
          else
            trace.TraceEvent (
              TraceEventType.Error, 0,
              "Failed to obtain any valid SolraLor snapshot from file.");

          didLoad = true;
        }
        catch (Exception exception)
        {
          trace.TraceEvent (
            TraceEventType.Error, 0,
            "Failed to read from SolraLor snapshot file: {0}",
            exception);

          trace.TraceEvent (
            TraceEventType.Information, 0,
            "Sync to file will not be started.");
        }
      else
      {
        trace.TraceEvent (
          TraceEventType.Information, 0,
          "No files available for initial SolraLor snapshot load.");

        didLoad = true;
      }

      if (didLoad)
        StartSyncTimer ();
    }

    public void PreConfigureFromSnapshot ()
    {
      if (!IsEnabled)
        return;

      if (HasPreconfiguredFromSnapshot)
      {
        trace.TraceEvent (
          TraceEventType.Warning, 0,
          "Pre-configuration has already been loaded from file.");
        return;
      }

      trace.TraceEvent (
        TraceEventType.Verbose, 0,
        "Pre-configuring from SolraLor snapshot.");

      if (RobustFile.Exists (
        Snapshotting.FileSyncSpecifier.Instance.FilePath))
        try
        {
          Snapshot snapshot =
            RobustFile.ReadData (
              Snapshotting.FileSyncSpecifier.Instance.FilePath,
              ReadSnapshot);

          if (snapshot != null)
          {
            // The flag is set only on success, so a later call can try again after a failure. This
            // method never starts the timer.
            if (netManager.Snapshotter.PreConfigureFromSnapshot (
              snapshot))
              HasPreconfiguredFromSnapshot = true;
            else
              trace.TraceEvent (
                TraceEventType.Warning, 0,
                "Failed to pre-configure from initial SolraLor snapshot.");
          }
          else
            trace.TraceEvent (
              TraceEventType.Error, 0,
              "Failed to obtain any valid SolraLor snapshot from file.");
        }
        catch (Exception exception)
        {
          trace.TraceEvent (
            TraceEventType.Error, 0,
            "Failed to read from SolraLor snapshot file: {0}",
            exception);
        }
      else
      {
        trace.TraceEvent (
          TraceEventType.Information, 0,
          "No files available for initial SolraLor snapshot load.");
      }
    }

    public static Snapshot ReadSnapshot (System.IO.Stream stream)
    {
      Snapshot snapshot;

      System.Runtime.Serialization.DataContractSerializer serializer
        = new System.Runtime.Serialization.DataContractSerializer (
            typeof (Snapshot));

      // Any deserialization failure, and a null result, become FileCorruptException, and a
      // snapshot that fails the validator becomes DataInvalidException. These are thrown to
      // RobustFile.ReadData, which invoked this method.
      try
      {
        snapshot = (Snapshot) serializer.ReadObject (stream);
      }
      catch (Exception ex)
      {
        trace.TraceEvent (
          TraceEventType.Error, 0, 
          "Failed to read snapshot with {0}", ex);

        throw new FileCorruptException ();
      }

      if (snapshot == null)
        throw new FileCorruptException ();

      if (!CoreComponentsImporter.SnapshotValidator
            .RunValidation (snapshot))
        throw new DataInvalidException ();

      return snapshot;
    }

    private void StartSyncTimer ()
    {
      // A second call leaves the existing timer running instead of creating another.
      if (this.syncTimer != null)
        return;

      trace.TraceEvent (
        TraceEventType.Verbose, 0,
        "Starting SolraLor snapshot sync timer with duration {0}.",
        this.syncPeriod);

      // The period is infinite, so the timer fires once after syncPeriod. OnSyncTimer re-arms it
      // when a run ends, so runs do not overlap.
      this.syncTimer = new System.Threading.Timer (
        this.OnSyncTimer, null, this.syncPeriod,
        Timeout.InfiniteTimeSpan);
    }

    private void SaveCurrentSnapshotToFile ()
    {
      // This is checked before taking the lock. When refused, nothing is saved this round, but
      // OnSyncTimer still re-arms the timer.
      if (!Snapshotting.FileSyncSpecifier.Instance.MaySyncToFileNow)
      {
        trace.TraceEvent (
          TraceEventType.Verbose, 0,
          "Specifier indicates that SolraLor snapshot may not be " +
          "synced to file now.");
        return;
      }

      lock (this.syncLock)
      {
        Snapshot snapshot =
          this.netManager.Snapshotter.GetCurrentSnapshot (
            out ulong snapshotId, 1000);

        // A null snapshot is treated as locked down, and the round is skipped without changing
        // lastSavedSnapshotId.
        if (snapshot == null)
        {
          trace.TraceEvent (
            TraceEventType.Warning, 0,
            "SolraLor snapshot is locked-down; " +
            "sync-to-file can not be undertaken.");
          return;
        }
        else
          if (!CoreComponentsImporter.SnapshotValidator
                .RunValidation (snapshot))
        {
          trace.TraceEvent (
            TraceEventType.Warning, 0,
            "SolraLor snapshot is invalid; " +
            "sync-to-file can not be undertaken.");
          return;
        }

        // An unchanged snapshot ID means this snapshot was the last one saved, so no write
        // happens.
        if (this.lastSavedSnapshotId.HasValue &&
            this.lastSavedSnapshotId.Value == snapshotId)
          return;

        trace.TraceEvent (
          TraceEventType.Verbose, 0,
          "Saving SolraLor snapshot to file.");

        try
        {
          RobustFile.WriteData (
            Snapshotting.FileSyncSpecifier.Instance.FilePath,
            Snapshotting.FileSyncSpecifier.Instance
              .RotatedFileCount,
            (stream) => WriteSnapshot (stream, snapshot));

          // This is updated only after WriteData returns, so a failed write is tried again on the
          // next timer run.
          this.lastSavedSnapshotId = snapshotId;
        }
        catch (Exception ex)
        {
          trace.TraceEvent (
            TraceEventType.Error, 0,
            "Failed to save SolraLor snapshot to file: {0}", ex);
        }
      }
    }

    public static void WriteSnapshot (
      System.IO.Stream stream,
      Snapshot snapshot)
    {
      System.Runtime.Serialization.DataContractSerializer serializer
        = new System.Runtime.Serialization.DataContractSerializer (
            typeof (Snapshot));

      serializer.WriteObject (stream, snapshot);
    }

    public void StopSyncTimer ()
    {
      lock (this.syncLock)
      {
        if (this.syncTimer == null)
          return;

        // This runs under syncLock, so a save in progress finishes before the timer is disposed.
        this.syncTimer.Dispose ();
        this.syncTimer = null;
      }
    }

    private void OnSyncTimer (object state)
    {
      try
      {
        // The debug name is cleared in the finally block whether or not the save throws.
        ThreadManager.AddAndSetDebugName (
          "SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");

        SaveCurrentSnapshotToFile ();
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed so they never escape the timer callback.
        trace.TraceEvent (
          TraceEventType.Error, 0,
          "Failed to save SolraLor snapshot to file because {0}",
          ex);
      }
      finally
      {
        // Re-arms the one-shot timer even after a failure; once StopSyncTimer has disposed and
        // cleared it, this can no longer schedule anything.
        lock (this.syncLock)
        {
          this.syncTimer?.Change (this.syncPeriod,
                                 Timeout.InfiniteTimeSpan);
        }

        ThreadManager.ClearDebugName ();
      }
    }
  }
}
