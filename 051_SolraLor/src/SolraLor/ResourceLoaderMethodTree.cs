/*
 * Keeps the SolraLor snapshot and a set of rotated files in step. DisableDirectory loads the
 * newest readable file into the Snapshotter and starts the timer, and AllocateStore pre-configures
 * from such a file instead. OrderMenu then runs on each tick and calls ListStream, which writes
 * the current snapshot only when its sequence number differs from the last one saved. CloneOutline
 * ends the cycle by disposing the timer, under the same lock that ListStream saves under.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor {
  /// <summary>
  /// Saves SolraLor snapshots to rotating files on a one-shot timer that re-arms itself, and reads the
  /// newest valid file at startup either to load it or to pre-configure from it. When sync is
  /// disabled the constructor leaves every field unset, so FileRotator is null.
  /// </summary>
  internal sealed class ResourceLoaderMethodTree {
    private static readonly TraceSource outputCollection = new SeverityTraceSource("SolraLor.Snapshotting.FileSync",
                                                                                   SourceLevels.Information);

    /// <summary>
    /// Read from the specifier once at construction. It is the due time for the first tick in
    /// CleanClient and for each re-arm in OrderMenu.
    /// </summary>
    private readonly TimeSpan previousLine;
    /// <summary>
    /// Lock shared by ListStream and CloneOutline, so the timer cannot be disposed in the middle of
    /// a save.
    /// </summary>
    private readonly object childWrapper = new object();
    /// <summary>
    /// Created at most once, by CleanClient. CloneOutline disposes it without clearing the field,
    /// so CleanClient will not create another one afterwards.
    /// </summary>
    private Timer logCollection;
    /// <summary>
    /// Sequence number of the last successful write. It stays null until that write, so the first
    /// snapshot read is never skipped as a duplicate.
    /// </summary>
    private ulong? cancelDisposed;
    private readonly NetManager queryPosition;
    private readonly FileRotator wrapperLength;
    private bool uriList;
    private bool idCollection;

    internal ResourceLoaderMethodTree(NetManager outputCollection) {
      if (!JoinView) {
        return;
      }

      queryPosition = outputCollection;

      // set up rotated file manager
      wrapperLength = new FileRotator(
        new WindowSetMethodTree(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount,
        ResourceLoaderMethodTree.outputCollection);

      // set next sequence number after current in the directory
      FileRotator.InitialiseFromExistingSequenceNumbers();

      previousLine = FileSyncSpecifier.Instance.Period;
    }

    public FileRotator FileRotator {
      get
      {
        return wrapperLength;
      }
    }

    private bool JoinView
    {
      get
      {
        return FileSyncSpecifier.Instance.IsEnabled;
      }
    }

    public bool HasLoadedInitialSnapshot {
      get
      {
        return uriList;
      }
      private set
      {
        uriList = value;
      }
    }

    public bool HasPreconfiguredFromSnapshot {
      get
      {
        return idCollection;
      }
      private set
      {
        idCollection = value;
      }
    }


    /// <summary>
    /// Loads the newest valid snapshot and starts the sync timer. The timer also starts when no
    /// files exist (seq 0), but not when files exist and none could be read. Returns true after
    /// a load or when there are no files, false otherwise.
    /// </summary>
    public bool DisableDirectory() {
      if (!JoinView) {
        return false;
      }

      // A repeat call after a successful load is refused with a warning rather than loading again.
      // After a failed call the flag is still false, so the call can be retried.
      if (HasLoadedInitialSnapshot) {
        outputCollection.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
        return false;
      }

      outputCollection.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
      var file = new RotatedFileReadOperation<Snapshot>(n => AddinMethodTree.CheckDatabase(n), File.Exists, File.Delete) {
        TraceSource = outputCollection
      };

      ulong seq;
      string filePath;
      var result = FileRotator.ReadFromRotatedFile(file, out seq, out filePath);
      if (result != null) {
        // The seq reported by ReadFromRotatedFile goes to LoadSnapshot with the data. A refusal
        // there returns false before the flag is set or the timer starts.
        if (!queryPosition.Snapshotter.LoadSnapshot(result, seq)) {
          outputCollection.TraceEvent(TraceEventType.Warning,
                                      0,
                                      "Failed to load initial SolraLor snapshot read from \"{0}\".",
                                      filePath);
          return false;
        }

        HasLoadedInitialSnapshot = true;
      } else if (seq == 0) {
        outputCollection.TraceEvent(TraceEventType.Information,
                                    0,
                                    "No files available for initial SolraLor snapshot load.");
      } else {
        outputCollection.TraceEvent(TraceEventType.Error,
                                    0,
                                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                                    filePath ?? "<none>");
        return false;
      }

      // Reached after a load or when the directory is empty. Because CleanClient returns when a
      // timer already exists, a second start cannot create two timers.
      CleanClient();

      return true;
    }

    /// <summary>
    /// Uses the same read and outcome rules as DisableDirectory, but passes the snapshot to
    /// PreConfigureFromSnapshot without its sequence number and never starts the timer. Its own
    /// flag lets it run once whether or not a load has happened.
    /// </summary>
    public bool AllocateStore() {
      if (!JoinView) {
        return false;
      }

      if (HasPreconfiguredFromSnapshot) {
        outputCollection.TraceEvent(TraceEventType.Warning,
                                    0,
                                    "Pre-configuration has already been loaded from file.");
        return false;
      }

      outputCollection.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
      var file = new RotatedFileReadOperation<Snapshot>(n => AddinMethodTree.CheckDatabase(n), File.Exists, File.Delete) {
        TraceSource = outputCollection
      };

      ulong seqIgnored;
      string filePath;
      var result = FileRotator.ReadFromRotatedFile(file, out seqIgnored, out filePath);
      if (result != null) {
        if (!queryPosition.Snapshotter.PreConfigureFromSnapshot(result)) {
          outputCollection.TraceEvent(TraceEventType.Warning,
                                      0,
                                      "Failed to load initial SolraLor snapshot read from \"{0}\".",
                                      filePath);
          return false;
        }

        HasPreconfiguredFromSnapshot = true;
      } else if (seqIgnored == 0) {
        outputCollection.TraceEvent(TraceEventType.Information,
                                    0,
                                    "No files available for initial SolraLor snapshot load.");
      } else {
        outputCollection.TraceEvent(TraceEventType.Error,
                                    0,
                                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                                    filePath ?? "<none>");
        return false;
      }

      return true;
    }

    private void CleanClient() {
      if (logCollection != null) {
        return;
      }

      outputCollection.TraceEvent(TraceEventType.Verbose,
                                  0,
                                  "Starting SolraLor snapshot sync timer with duration {0}.",
                                  previousLine);
      // With Timeout.InfiniteTimeSpan as the period, the timer fires once per arming. The next
      // tick is scheduled only after OrderMenu finishes the current save, so ticks cannot overlap.
      logCollection = new Timer(OrderMenu, null, previousLine, Timeout.InfiniteTimeSpan);
    }

    private void ListStream() {
      // This check runs before the lock is taken, so a refusal never waits on CloneOutline.
      if (!FileSyncSpecifier.Instance.MaySyncToFileNow) {
        outputCollection.TraceEvent(TraceEventType.Verbose,
                                    0,
                                    "Specifier indicates that SolraLor snapshot may not be synced to file now.");
        return;
      }

      // get current snapshot
      lock (childWrapper) {
        ulong seq;
        var snapshot = queryPosition.Snapshotter.GetCurrentSnapshot(out seq, 1000);
        // A null from GetCurrentSnapshot ends this tick with no write and no change to
        // cancelDisposed.
        if (snapshot == null) {
          outputCollection.TraceEvent(TraceEventType.Warning,
                                      0,
                                      "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
          return;
        }

        // compare with last snapshot sequence number at which we saved
        if (cancelDisposed.HasValue && cancelDisposed.Value == seq) {
          return;
        }

        outputCollection.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", seq);
        var file = new RotatedFileWriteOperation<Snapshot>(snapshot, seq, (a, b) => AddinMethodTree.RebuildServer(a, b, true), File.Exists, File.Delete) {
          TraceSource = outputCollection
        };

        // save snapshot to rotated file
        if (!FileRotator.WriteToRotatedFile(file)) {
          // Returning before cancelDisposed is updated means the same seq is tried again on the
          // next tick.
          outputCollection.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", seq);
          return;
        }

        // record seq as last saved snapshot
        cancelDisposed = seq;
      }
    }

    public void CloneOutline() {
      lock (childWrapper) {
        // Only the timer is disposed. HasLoadedInitialSnapshot stays true, so DisableDirectory
        // will not restart syncing.
        var syncObjectInitializedAndPreviousLine = logCollection;
        if (syncObjectInitializedAndPreviousLine == null) {
          return;
        }

        syncObjectInitializedAndPreviousLine.Dispose();
      }
    }

    private void OrderMenu(object outputCollection) {
      // Exceptions from ListStream are traced instead of escaping the timer callback, so a failed
      // save still reaches the re-arm and the debug name is still cleared.
      try {
        ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");

        ListStream();
      } catch (Exception ex) {
        ResourceLoaderMethodTree.outputCollection.TraceEvent(TraceEventType.Error,
                                                             0,
                                                             "Failed to save SolraLor snapshot to file because {0}",
                                                             ex);
      } finally {
        // Re-arms the one-shot timer for another period. Once CloneOutline has disposed the timer,
        // Change throws ObjectDisposedException and the timer stays stopped.
        try {
          logCollection?.Change(previousLine, Timeout.InfiniteTimeSpan);
        } catch (ObjectDisposedException) {
        }
        ThreadManager.ClearDebugName();
      }
    }
  }
}
