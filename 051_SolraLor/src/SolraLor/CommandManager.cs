namespace SolraLor
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;

	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Snapshotting;

	using PRIRORA.UtilsLib;
	using PRIRORA.UtilsLib.FileRotate;
	using PRIRORA.Severity;

	/// <summary>
	/// Manages the ongoing capture and sync of the snapshot to file.
	/// </summary>
	internal sealed class CommandManager
	{
		/// <summary>
		/// Handles trace output.
		/// </summary>
		private static readonly TraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		/// <summary>
		/// Rotator used for serializing and deserializing snapshots to and from file.
		/// </summary>
		public FileRotator FileRotator
		{
			get
			{
				return this.fileRotator;
			}
		}

		/// <summary>
		/// <see langword="true"/>, if the sync should be undertaken; otherwise <see langword="false"/>.
		/// </summary>
		private bool IsSyncEnabled
		{
			get
			{
				return FileSyncSpecifier.Instance.IsEnabled;
			}
		}

		/// <summary>
		/// <see langword="true"/>, if the initial snapshot has been loaded from file; otherwise <see langword="false"/>.
		/// </summary>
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

		/// <summary>
		/// <see langword="true"/>, if a pre-configuration from snapshot has been done; otherwise <see langword="false"/>.
		/// </summary>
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

		/// <summary>
		/// Synchronisation root object.
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// Time period between calls to <see cref="OnSyncTimerElapsed"/>.
		/// </summary>
		private readonly TimeSpan syncPeriod;

		/// <summary>
		/// Timer which periodically syncs the snapshot to file.
		/// </summary>
		private Timer syncTimer;

		/// <summary>
		/// Sequence number of the last saved snapshot, or <see langword="null"/> if there is no last-saved snapshot (i.e. no snapshot has been saved).
		/// </summary>
		private ulong? lastSavedSequenceNumber;

		/// <summary>
		/// The I/O device network manager.
		/// </summary>
		private readonly NetManager solraLorManager;

		/// <summary>
		/// File rotator.
		/// </summary>
		private readonly FileRotator fileRotator;

		/// <summary>
		/// <see langword="true"/>, if the initial snapshot has been loaded; otherwise <see langword="false"/>.
		/// </summary>
		private bool hasLoadedInitialSnapshot;

		/// <summary>
		/// <see langword="true"/>, if a pre-configuration from a loaded snapshot has been done; otherwise <see langword="false" />.
		/// </summary>
		private bool hasPreconfiguredFromSnapshot;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="solraLorManager">
		/// The I/O network manager.
		/// </param>
		internal CommandManager(NetManager solraLorManager)
		{
			// When sync is disabled every field stays unset, so the other members must check
			// IsSyncEnabled before touching solraLorManager or the rotator.
			if (this.IsSyncEnabled)
			{
				this.solraLorManager = solraLorManager;

				this.fileRotator = new FileRotator(
					new WindowService(FileSyncSpecifier.Instance.FilePath),
					FileSyncSpecifier.Instance.RotatedFileCount,
					CommandManager.traceSource);
				
				// Picks up the sequence numbers of files already on disk, so new saves continue
				// the rotation rather than starting over.
				this.FileRotator.InitialiseFromExistingSequenceNumbers();
				this.syncPeriod = FileSyncSpecifier.Instance.Period;
			}
		}

		/// <summary>
		/// Loads the initial snapshot from a file rotate container, if there is one.
		/// </summary>
		/// <returns>
		/// <see langword="true"/>, if the initial snapshot has been loaded
		///     successfully, or there is no initial snapshot available; otherwise
		///     <see langword="false"/>.
		/// </returns>
		public bool SelectAction()
		{
			if (!this.IsSyncEnabled)
			{
				return false;
			}

			if (this.HasLoadedInitialSnapshot)
			{
				traceSource.TraceEvent(
					TraceEventType.Warning,
					0,
					"Initial snapshot has already been loaded from file.");

				return false;
			}

			// Load initial snapshot.
			CommandManager.traceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Loading initial SolraLor snapshot from file.");

			// Each read gets its own operation object; the loader, existence check and delete
			// delegates are handed to the rotator to use on each candidate file.
			RotatedFileReadOperation<Snapshot> selectionManager = new RotatedFileReadOperation<Snapshot>(
				SelectionLoader.SelectSolution,
				File.Exists,
				File.Delete) { TraceSource = CommandManager.traceSource };

			Snapshot snapshot = this.FileRotator.ReadFromRotatedFile(
				selectionManager,
				out ulong fileSequenceNumber,
				out string filePath);

			// A non-null snapshot was read; a null one with sequence number zero means no files
			// existed, and any other null means files were present but none could be read.
			if (snapshot is Snapshot)
			{
				if (!this.solraLorManager.Snapshotter.LoadSnapshot(snapshot, fileSequenceNumber))
				{
					CommandManager.traceSource.TraceEvent(
						TraceEventType.Warning,
						0,
						"Failed to load initial SolraLor snapshot read from \"{0}\".",
						filePath);

					return false;
				}

				// Set only after a successful load, so a failed load may be retried by a later
				// call.
				this.HasLoadedInitialSnapshot = true;
			}
			else if (fileSequenceNumber == 0)
			{
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"No files available for initial SolraLor snapshot load.");
			}
			else
			{
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
					filePath ?? "<none>");

				return false;
			}

			// The timer starts both after a load and when there were no files at all, so a fresh
			// system still begins saving.
			this.StartSyncTimer();
			return true;
		}

		/// <summary>
		/// Pre-configures the local and remote hosts from a snapshot, if there is one.
		/// </summary>
		/// <returns>
		/// <see langword="true"/>, if the pre-configuration was successful, or there is no snapshot available to
		///     use for pre-configuration; otherwise <see langword="false"/>.
		/// </returns>
		public bool FormatNetwork()
		{
			if (!this.IsSyncEnabled)
			{
				return false;
			}

			if (this.HasPreconfiguredFromSnapshot)
			{
				traceSource.TraceEvent(
					TraceEventType.Warning,
					0,
					"Pre-configuration has already been loaded from file.");

				return false;
			}

			// Load initial snapshot.
			CommandManager.traceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Pre-configuring from SolraLor snapshot.");

			// Reads the same rotated files as SelectAction, independently of it, so both may read
			// the same snapshot.
			RotatedFileReadOperation<Snapshot> selectionManager = new RotatedFileReadOperation<Snapshot>(
				SelectionLoader.SelectSolution,
				File.Exists,
				File.Delete) { TraceSource = CommandManager.traceSource };

			Snapshot snapshot = this.FileRotator.ReadFromRotatedFile(
				selectionManager,
				out ulong fileSequenceNumber,
				out string filePath);

			if (snapshot is Snapshot)
			{
				if (!this.solraLorManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
				{
					CommandManager.traceSource.TraceEvent(
						TraceEventType.Warning,
						0,
						"Failed to load initial SolraLor snapshot read from \"{0}\".",
						filePath);

					return false;
				}

				this.HasPreconfiguredFromSnapshot = true;
			}
			else if (fileSequenceNumber == 0)
			{
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"No files available for initial SolraLor snapshot load.");
			}
			else
			{
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
					filePath ?? "<none>");

				return false;
			}

			// Unlike SelectAction, pre-configuration never starts the sync timer.
			return true;
		}

		/// <summary>
		/// Undertake the sync to file.
		/// </summary>
		private void StartSyncTimer()
		{
			// Repeated calls leave the single running timer in place.
			if (this.syncTimer != null)
			{
				return;
			}

			CommandManager.traceSource.TraceEvent(
				TraceEventType.Verbose,
				0,
				"Starting SolraLor snapshot sync timer with duration {0}.",
				this.syncPeriod);

			// One-shot timer: the infinite period means it fires once, and OnSyncTimerElapsed
			// re-arms it after each save, so saves never overlap.
			this.syncTimer = new Timer(
				this.OnSyncTimerElapsed,
				null,
				this.syncPeriod,
				Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Saves the current snapshot to file.
		/// </summary>
		private void SaveCurrentSnapshotToFile()
		{
			// Checked outside the lock, so a refused save costs nothing and is simply retried on
			// the next tick.
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"Specifier indicates that SolraLor snapshot may not be synced to file now.");

				return;
			}

			lock (this.syncRoot)
			{
				// Waits up to 1000 for the snapshot; a null result means it could not be obtained
				// in that time.
				Snapshot snapshot = this.solraLorManager.Snapshotter.GetCurrentSnapshot(
					out ulong fileSequenceNumber,
					1000);

				if (snapshot == null)
				{
					CommandManager.traceSource.TraceEvent(
						TraceEventType.Warning,
						0,
						"SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");

					return;
				}

				// Skips writing when the sequence number is unchanged, so an idle network does not
				// churn the rotated files.
				if (this.lastSavedSequenceNumber.HasValue
					&& this.lastSavedSequenceNumber.Value == fileSequenceNumber)
				{
					// The current snapshot has already been saved to file.
					return;
				}

				CommandManager.traceSource.TraceEvent(
					TraceEventType.Verbose,
					0,
					"Saving SolraLor snapshot {0} to file.",
					fileSequenceNumber);

				RotatedFileWriteOperation<Snapshot> saveManager = new RotatedFileWriteOperation<Snapshot>(
					snapshot,
					fileSequenceNumber,
					(snapshotToSave, path) => SelectionLoader.GenerateAspect(snapshotToSave, path, true),
					File.Exists,
					File.Delete) { TraceSource = CommandManager.traceSource };
				
				bool fileSaved = this.FileRotator.WriteToRotatedFile(saveManager);

				if (!fileSaved)
				{
					CommandManager.traceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"Failed to save SolraLor snapshot {0} to file.",
						fileSequenceNumber);

					return;
				}

				// Recorded only after a successful write, so a failed write is retried on the next
				// tick.
				this.lastSavedSequenceNumber = fileSequenceNumber;
			}
		}

		/// <summary>
		/// Stops the sync to file.
		/// </summary>
		public void HideDomain()
		{
			// Taking syncRoot waits for any save in progress to finish before the timer is
			// disposed.
			lock (this.syncRoot)
			{
				Timer timer = this.syncTimer;
				if (timer == null)
				{
					return;
				}

				// The field keeps its reference, so StartSyncTimer will not create a new timer; the
				// callback's Change call on the disposed timer is caught there.
				timer.Dispose();
			}
		}

		/// <summary>
		/// Timer callback; saves the current snapshot to file.
		/// </summary>
		/// <param name="state">
		/// Required state parameter; not used.
		/// </param>
		private void OnSyncTimerElapsed(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				this.SaveCurrentSnapshotToFile();
			}
			catch (Exception ex)
			{
				// Exceptions are logged rather than rethrown, so a failed save never stops the
				// next one from being scheduled.
				CommandManager.traceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Failed to save SolraLor snapshot to file because {0}",
					ex);
			}
			finally
			{
				// Re-arms in finally so the next save is scheduled whether this one succeeded, was
				// skipped or threw.
				try
				{
					this.syncTimer?.Change(this.syncPeriod, Timeout.InfiniteTimeSpan);
				}
				catch (ObjectDisposedException)
				{
					// HideDomain has disposed the timer; syncing has stopped.
				}
				ThreadManager.ClearDebugName();
			}
		}
	}
}
