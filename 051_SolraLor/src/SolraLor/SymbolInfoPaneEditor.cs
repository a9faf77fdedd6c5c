/*
 * Keeps snapshots in rotated files. On startup it reads the newest readable snapshot, which
 * FindAspect loads and ExitTemplate uses for pre-configuration. A one-shot timer started by
 * FindAspect then saves the current snapshot whenever its sequence number has changed. Everything
 * depends on FileSyncSpecifier.Instance.IsEnabled: when it is false, the constructor sets no
 * fields and both public loaders return false. syncLock makes a save and AttachToolbox, which
 * disposes the timer, wait for each other.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SolraLor
{
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Snapshotting;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;
	using PRIRORA.UtilsLib.FileRotate;

	internal sealed class SymbolInfoPaneEditor
	{
		private static readonly TraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		private readonly TimeSpan syncPeriod;
		private Timer syncTimer;
		private readonly object syncLock = new object();
		/// <summary>
		/// Stays null until the first successful write; after that it lets an unchanged snapshot be
		/// skipped.
		/// </summary>
		private ulong? lastSavedSequenceNumber;
		private readonly NetManager netManager;

		internal SymbolInfoPaneEditor(NetManager netManager) {
			// When sync is disabled, netManager and fileRotator stay null and syncPeriod stays
			// zero.
			if (IsEnabled) {
				this.netManager = netManager;
				fileRotator = new FileRotator(new ServerProviderPaneEditor(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount, traceSource);
				FileRotator.InitialiseFromExistingSequenceNumbers();
				// The period is read once here, and every re-arm of the timer uses this value.
				syncPeriod = FileSyncSpecifier.Instance.Period;
			}
		}

		public FileRotator FileRotator
		{
			get
			{
				return fileRotator;
			}
		}

		private readonly FileRotator fileRotator;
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

		private bool hasLoadedInitialSnapshot;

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

		private bool hasPreconfiguredFromSnapshot;

		/// <summary>
		/// Loads the newest readable snapshot once, then starts the sync timer. The timer also
		/// starts when no file exists at all (sequence number 0), but not when files exist and none
		/// could be read, so unreadable files are never replaced with a fresh save. The return
		/// value is true after a load or when no file exists, false on failure.
		/// </summary>
		public bool FindAspect()
		{
			if (!IsEnabled)
				return false;

			if (HasLoadedInitialSnapshot)
			{
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");


			var reader = new RotatedFileReadOperation<Snapshot>(IconSettingsPaneEditor.ExtractDrive, File.Exists, File.Delete) { TraceSource = traceSource };
			string filePath;
			ulong sequenceNumber;
			Snapshot snapshot = FileRotator.ReadFromRotatedFile(reader, out sequenceNumber, out filePath);

			if (snapshot != null)
			{
				// A rejected load returns false without setting HasLoadedInitialSnapshot, so a
				// later call can try again.
				if (!netManager.Snapshotter.LoadSnapshot(snapshot, sequenceNumber))
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				// The flag is set only after a successful load, and the guard above then blocks a
				// second load.
				HasLoadedInitialSnapshot = true;
			}
			else if (sequenceNumber == 0)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
				return false;
			}

			StartSyncTimer();

			return true;
		}

		/// <summary>
		/// Uses the same read path as FindAspect but calls PreConfigureFromSnapshot, which is not
		/// given the sequence number, and never starts the timer. Its own flag lets this and
		/// FindAspect each succeed once.
		/// </summary>
		public bool ExitTemplate()
		{
			if (!IsEnabled)
				return false;

			if (HasPreconfiguredFromSnapshot)
			{
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");


			var reader = new RotatedFileReadOperation<Snapshot>(IconSettingsPaneEditor.ExtractDrive, File.Exists, File.Delete) { TraceSource = traceSource };
			string filePath;
			ulong sequenceNumber;
			var snapshot = FileRotator.ReadFromRotatedFile(reader, out sequenceNumber, out filePath);

			if (snapshot != null)
			{
				if (!netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				HasPreconfiguredFromSnapshot = true;
			}
			else if (sequenceNumber == 0)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
				return false;
			}

			return true;
		}

		private void StartSyncTimer()
		{
			// A second call does nothing, so at most one timer is ever created.
			if (syncTimer != null)
				return;

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", syncPeriod);

			// An infinite period makes the timer fire only once; OnSyncTimer re-arms it after each
			// run finishes, so runs never overlap.
			syncTimer = new Timer(OnSyncTimer, null, syncPeriod, Timeout.InfiniteTimeSpan);
		}

		private void SaveCurrentSnapshotToFile()
		{
			// This check runs outside the lock; when it refuses, nothing is saved and the timer is
			// still re-armed.
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

			lock (syncLock)
			{
				ulong sequenceNumber;
				var snapshot = netManager.Snapshotter.GetCurrentSnapshot(out sequenceNumber, 1000);
				// A null snapshot is treated as locked down and skips this round.
				if (snapshot == null)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}

				// If the last save was sequence 7 and the current one is 7, nothing is written; at
				// 8 the file is written and the saved number becomes 8.
				if (lastSavedSequenceNumber.HasValue && lastSavedSequenceNumber.Value == sequenceNumber)
					return;

				traceSource.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);

				var writer = new RotatedFileWriteOperation<Snapshot>(snapshot, sequenceNumber, (snapshotToWrite, path) => IconSettingsPaneEditor.ConnectDevice(snapshotToWrite, path, true), File.Exists, File.Delete) { TraceSource = traceSource };
				// On a failed write lastSavedSequenceNumber keeps its old value, so the next tick
				// writes the same snapshot again.
				if (!FileRotator.WriteToRotatedFile(writer))
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
					return;
				}

				lastSavedSequenceNumber = sequenceNumber;
			}
		}

		public void AttachToolbox()
		{
			// Disposing under syncLock waits for any save in progress. syncTimer is not cleared,
			// so StartSyncTimer will not create a new timer afterwards.
			lock (syncLock)
			{
				var timer = syncTimer;
				if (timer == null)
				{
					return;
				}

				timer.Dispose();
			}
		}

		private void OnSyncTimer(object state)
		{
			try
			{
				// The debug name is set for each run and cleared in the finally block.
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				SaveCurrentSnapshotToFile();
			}
			catch (Exception ex)
			{
				// The exception is traced and not rethrown, so it never leaves the timer callback.
				traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex);
			}
			finally
			{
				// Re-arms the one-shot timer even after an exception, so a single failed save does
				// not stop later syncs.
				// The timer may already have been disposed by AttachToolbox.
				try
				{
					syncTimer?.Change(syncPeriod, Timeout.InfiniteTimeSpan);
				}
				catch (ObjectDisposedException)
				{
				}

				ThreadManager.ClearDebugName();
			}
		}

	}
}
