using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.FileRotate;
using SolraLorSnapshot = PRIRORA.SolraLor.Snapshot;

namespace SolraLor
{
	/// <summary>
	/// Class that syncs the current SolraLor configuration to file.
	/// </summary>
	/// <remarks>
	/// To conserve system resources, the implementation will normally utilise <see cref="System.Threading.Timer"/> callbacks instead of an independent
	/// sync thread.
	/// </remarks>
	internal sealed class FileSynchroniser
	{
		#region Class Data

		private readonly NetManager netManager;		// "NetManager" should not be confused with "NetworkManager" in the ERS parent namespace.
		private readonly FileRotator fileRotator;
		private readonly TimeSpan syncPeriod;
		private System.Threading.Timer timer;
		private readonly object timerLockObj = new object();
		private ulong? mostRecentSnapshotID;
		private bool hasLoadedInitialSnapshot, hasPreconfiguredFromSnapshot;
		private static readonly TraceSource trace = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		#endregion

		#region Construction

		/// <summary>
		/// Initialises a new <see cref="FileSynchroniser"/> instance.
		/// </summary>
		/// <param name="manager">The <see cref="NetManager"/> instance.</param>
		internal FileSynchroniser(NetManager manager)
		{
			// When sync is disabled the constructor returns early, so the manager, rotator and
			// period are left unset; every public entry point checks Enabled again before touching
			// them.
			if (!this.Enabled)
				return;

			this.netManager = manager;
			var specifier = FileSyncSpecifier.Instance;
			this.fileRotator = new FileRotator(new FunctionSerializer(specifier.FilePath), specifier.RotatedFileCount, trace);
			// Picks up the sequence numbers of files left by earlier runs, so new writes continue
			// the rotation instead of overwriting the newest snapshot.
			this.fileRotator.InitialiseFromExistingSequenceNumbers();
			this.syncPeriod = specifier.Period;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the file rotator.
		/// </summary>
		/// <value>
		/// Instance of <see cref="FileRotator"/>.
		/// </value>
		public FileRotator FileRotator => this.fileRotator;

		/// <summary>
		/// Gets whether file sync is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if file sync is enabled; otherwise, <c>false</c>.
		/// </value>
		private bool Enabled => (FileSyncSpecifier.Instance.IsEnabled);

		public bool HasLoadedInitialSnapshot
		{
			get => this.hasLoadedInitialSnapshot;
			private set => this.hasLoadedInitialSnapshot = value;
		}
		
		public bool HasPreconfiguredFromSnapshot
		{
			get => this.hasPreconfiguredFromSnapshot;
			private set => this.hasPreconfiguredFromSnapshot = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the current snapshot from the file, if available, and updates the managed network configuration to match, insofar as that is possible.
		/// </summary>
		public bool LoadCurrentSnapshotFromFile()
		{
			if (!this.Enabled)
				return false;

			if (this.HasLoadedInitialSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}

			trace.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
			// Fresh read operation per call; the same file-exists and delete delegates are used by
			// the pre-configure path.
			var deserialiser = new RotatedFileReadOperation<SolraLorSnapshot>(ConfigService.ExtractAssembly, System.IO.File.Exists, System.IO.File.Delete) { TraceSource = trace };
			var snapshot = this.FileRotator.ReadFromRotatedFile<SolraLorSnapshot>(deserialiser, out var snapshotID, out var filePath);
			if (snapshot != null)
			{
				if (!this.netManager.Snapshotter.LoadSnapshot(snapshot, snapshotID))
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}
				else
					this.HasLoadedInitialSnapshot = true;
			}
			else
			{
				// A zero ID with no snapshot means no file was found, which is treated as a normal
				// first start and still lets the timer run; any other ID means files existed but
				// none could be read, so syncing is not started, to avoid overwriting them.
				if (snapshotID == 0)
					trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
				else
				{
					trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
					return false;
				}
			}

			// Start saving periodically to file...
			this.StartSyncTimer();

			// True both when the load succeeded and when no file existed at all.
			return true;
		}

		/// <summary>
		/// Reads the same latest rotated file as LoadCurrentSnapshotFromFile but only
		/// pre-configures from it, and never starts the sync timer.
		/// </summary>
		public bool PreConfigureFromSnapshot()
		{
			if (!this.Enabled)
				return false;

			if (this.HasPreconfiguredFromSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}

			trace.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
			var deserialiser = new RotatedFileReadOperation<SolraLorSnapshot>(ConfigService.ExtractAssembly, System.IO.File.Exists, System.IO.File.Delete) { TraceSource = trace };
			var snapshot = this.FileRotator.ReadFromRotatedFile<SolraLorSnapshot>(deserialiser, out var snapshotID, out var filePath);
			if (snapshot != null)
			{
				if (!this.netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}
				else
					this.HasPreconfiguredFromSnapshot = true;
			}
			else
			{
				if (snapshotID == 0)
					trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
				else
				{
					trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
					return false;
				}
			}
			
			// True both when pre-configuration succeeded and when no file existed at all.
			return true;
		}

		/// <summary>
		/// Starts the sync timer.
		/// </summary>
		private void StartSyncTimer()
		{
			// Calling this again while a timer exists does nothing, so at most one timer is ever
			// created here.
			if (this.timer != null)
				return;

			trace.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", this.syncPeriod);
			// One-shot timer with an infinite period; PerformSync re-arms it after each run, so a
			// slow save can never overlap the next one.
			this.timer = new System.Threading.Timer(PerformSync, null, this.syncPeriod, System.Threading.Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Saves the current snapshot to file.
		/// </summary>
		private void SaveSnapshotToFile()
		{
			// Checked outside the lock, so a refusal costs nothing and the timer is still re-armed
			// by PerformSync.
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				trace.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

			// Lock from now on, otherwise we may encounter a race condition whereby another thread saves a snapshot between our
			//	retrieving of a snapshot here and the checking of the stored modified count. This would leave the older snapshot
			//	saved to file but the internal modified count would refer to the more recent snapshot. 
			lock (this.timerLockObj)
			{
				// Waits up to 1000 ms for the snapshotter; a null result means that wait expired.
				var snapshot = this.netManager.Snapshotter.GetCurrentSnapshot(out var snapshotID, 1000);
				if (snapshot == null)
				{
					// Snapshotter has likely timed out in attempting to lock-down the current SolraLor configuration.
					trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}

				// Check that the snapshot to be saved differs from that which was previously saved by checking the modified count, which is changed whenever 
				//	the SolraLor configuration is changed.
				if (this.mostRecentSnapshotID.HasValue && this.mostRecentSnapshotID.Value == snapshotID)
				{
					// Current snapshot matches that which was previously saved to file:
					return;
				}

				trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", snapshotID);
				var replacer = new RotatedFileWriteOperation<SolraLorSnapshot>(snapshot, snapshotID, (snapshotToSave, path) => ConfigService.ReplaceMemory(snapshotToSave, path, true), System.IO.File.Exists, System.IO.File.Delete) { TraceSource = trace };
				if (!this.fileRotator.WriteToRotatedFile<SolraLorSnapshot>(replacer))
				{
					trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", snapshotID);
					return;
				}

				// Recorded only after a successful write, so a failed write is retried on the next
				// tick even if nothing has changed.
				this.mostRecentSnapshotID = snapshotID;
			}
		}

		/// <summary>
		/// Disables writing the current snapshot to file.
		/// </summary>
		public void DisableFileSynchronisation()
		{
			lock (this.timerLockObj)
			{
				// The field is cleared under the lock, so PerformSync's Change call never reaches
				// the disposed timer.
				var timerCopy = this.timer;
				if (timerCopy == null)
					return;

				this.timer = null;
				timerCopy.Dispose();
			}
		}

		#endregion

		#region Private Callbacks

		/// <summary>
		/// Callback method used to perform the sync.
		/// </summary>
		/// <param name="state">Unused.  Always <c>null</c>.</param>
		private void PerformSync(object state)
		{
			// Runs on a thread-pool thread; every exception is caught and traced, because an
			// unhandled exception in a timer callback would end the process.
			try
			{
				PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				this.SaveSnapshotToFile();
			}
			catch (Exception ex) { trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex); }
			finally
			{
				// Re-arms the one-shot timer whatever the outcome, so syncing continues after
				// failures and skipped ticks.
				lock (this.timerLockObj)
				{
					this.timer?.Change(this.syncPeriod, System.Threading.Timeout.InfiniteTimeSpan);
				}
				PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
			}
		}

		#endregion
	}
}
