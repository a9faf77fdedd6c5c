/*
 * Keeps the net manager's snapshot in step with a set of rotated files, governed by
 * FileSyncSpecifier.Instance. When sync is disabled, the constructor returns early and both
 * TestNode and UpdateReference return false without touching files. TestNode reads a snapshot
 * through the rotator, loads it into the Snapshotter and starts a one-shot timer. UpdateReference
 * reads the same way but only pre-configures and starts no timer. Each timer tick saves the
 * current snapshot if its version changed, then re-arms itself, so ticks never overlap;
 * DisposeSymbol stops the timer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	internal sealed class PcitureEditorPluginEventArgs
	{
		private static readonly TraceSource trace = new PRIRORA.Severity.SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		private readonly TimeSpan syncPeriod;

		private Timer syncTimer;
		/// <summary>
		/// Null until the first successful write. It is compared with the current snapshot version
		/// so unchanged snapshots are not rewritten.
		/// </summary>
		private ulong? lastSavedVersion;

		private readonly NetManager netManager;
		private readonly FileRotator fileRotator;

		private bool hasLoadedInitialSnapshot;
		private bool hasPreconfiguredFromSnapshot;

		/// <summary>
		/// Guards lastSavedVersion, the file write and syncTimer changes, shared between the timer
		/// callback and DisposeSymbol.
		/// </summary>
		private readonly object syncLock = new object();

		internal PcitureEditorPluginEventArgs(NetManager netManager)
		{
			// When disabled, netManager and fileRotator stay null and syncPeriod stays zero.
			if (!IsEnabled)
			{
				return;
			}
			this.netManager = netManager;
			fileRotator = new FileRotator(new PartitionSitePluginEventArgs(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount, PcitureEditorPluginEventArgs.trace);
			// Existing files' sequence numbers are read before any read or write through the
			// rotator.
			FileRotator.InitialiseFromExistingSequenceNumbers();
			syncPeriod = FileSyncSpecifier.Instance.Period;
		}

		public FileRotator FileRotator
		{
			get
			{
				return fileRotator;
			}
		}

		private bool IsEnabled
		{
			get
			{
				return FileSyncSpecifier.Instance.IsEnabled;
			}
		}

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
		/// Returns true after a load and when no files exist, and false on every other path.
		/// </summary>
		public bool TestNode()
		{
			if (!IsEnabled)
			{
				return false;
			}
			if (HasLoadedInitialSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}
			trace.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
			Snapshot snapshot = FileRotator.ReadFromRotatedFile<Snapshot>(new RotatedFileReadOperation<Snapshot>(new Func<string, Snapshot>(ConnectionDictionaryPluginEventArgs.PublishQueue), new Func<string, bool>(File.Exists), new Action<string>(File.Delete))
			{
				TraceSource = trace
			}, out var sequenceNumber, out var path);
			// The out sequenceNumber and path select among three outcomes. With a snapshot, it is
			// loaded. With none and sequenceNumber 0, there were no files: the timer still starts
			// and the result is true. With none and a non-zero number, files existed but none
			// yielded a snapshot: the result is false and no timer starts.
			if (snapshot != null)
			{
				if (!netManager.Snapshotter.LoadSnapshot(snapshot, sequenceNumber))
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
					return false;
				}
				// Set only after a successful load; a failed LoadSnapshot leaves it false, so a
				// later call can try again.
				HasLoadedInitialSnapshot = true;
			}
			else if (sequenceNumber == 0L)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", path ?? "<none>");
				return false;
			}
			// Also reached in the no-file case, so snapshots taken later still get written.
			StartSyncTimer();
			return true;
		}

		public bool UpdateReference()
		{
			if (!IsEnabled)
			{
				return false;
			}
			if (HasPreconfiguredFromSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}
			trace.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
			Snapshot snapshot = FileRotator.ReadFromRotatedFile<Snapshot>(new RotatedFileReadOperation<Snapshot>(new Func<string, Snapshot>(ConnectionDictionaryPluginEventArgs.PublishQueue), new Func<string, bool>(File.Exists), new Action<string>(File.Delete))
			{
				TraceSource = trace
			}, out var sequenceNumber, out var path);
			if (snapshot != null)
			{
				// Unlike TestNode, a successful pre-configuration does not start the sync timer.
				if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", path);
					return false;
				}
				HasPreconfiguredFromSnapshot = true;
			}
			else if (sequenceNumber == 0L)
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
			// TestNode can run again after a no-file start, because its flag stays false in that
			// case. This check keeps a second timer from being created.
			if (syncTimer != null)
			{
				return;
			}
			trace.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", syncPeriod);
			// Due after syncPeriod with an infinite period, so it fires once. OnSyncTimerElapsed
			// re-arms it after each save.
			syncTimer = new Timer(OnSyncTimerElapsed, null, syncPeriod, Timeout.InfiniteTimeSpan);
		}

		private void SaveCurrentSnapshotToFile()
		{
			// Checked outside the lock. A refusal skips this save, but the callback's finally
			// still re-arms the timer.
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				trace.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}
			lock (syncLock)
			{
				Snapshot snapshot = netManager.Snapshotter.GetCurrentSnapshot(out var version, 1000);
				if (snapshot == null)
				{
					// A null snapshot skips this tick; the next tick tries again.
					trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}
				// Example: if the last saved version is 7 and the current one is 7, nothing is
				// written. At 8 the file is written and lastSavedVersion becomes 8.
				if (lastSavedVersion.HasValue && lastSavedVersion.Value == version)
				{
					return;
				}
				trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", version);
				if (!FileRotator.WriteToRotatedFile(new RotatedFileWriteOperation<Snapshot>(snapshot, version, new Func<Snapshot, string, bool>((current, filePath) => ConnectionDictionaryPluginEventArgs.ResolveTreeNode(current, filePath, true)), new Func<string, bool>(File.Exists), new Action<string>(File.Delete))
				{
					TraceSource = trace
				}))
				{
					// A failed write leaves lastSavedVersion unchanged, so the next tick retries
					// the same version.
					trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", version);
					return;
				}
				lastSavedVersion = version;
			}
		}

		public void DisposeSymbol()
		{
			lock (syncLock)
			{
				// Done under the lock, so a callback's re-arm in its finally sees null and does
				// not restart a disposed timer.
				syncTimer?.Dispose();
				syncTimer = null;
			}
		}

		private void OnSyncTimerElapsed(object state)
		{
			try
			{
				// The debug name is set on the callback thread and cleared in finally.
				PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				SaveCurrentSnapshotToFile();
			}
			catch (Exception arg)
			{
				// Exceptions are traced and not rethrown, since one escaping a timer callback
				// would end the process. The finally block still re-arms.
				PcitureEditorPluginEventArgs.trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", arg);
				return;
			}
			finally
			{
				lock (syncLock)
				{
					// Re-armed only after the save finishes, so the next tick is counted from the
					// end of this one.
					syncTimer?.Change(syncPeriod, Timeout.InfiniteTimeSpan);
				}
				PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
			}
		}
	}
}
