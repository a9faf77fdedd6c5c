/*
 * Loads a snapshot from rotated files and periodically writes the current snapshot back.
 * Everything depends on FileSyncSpecifier.Instance.IsEnabled: when it is false the constructor
 * sets no fields and ShowAssembly and OrderDialog return false. ShowAssembly reads a snapshot
 * through the file rotator, loads it into the net manager's snapshotter and starts a one-shot
 * timer. OrderDialog reads the same way but only pre-configures and starts no timer. Each timer
 * tick saves the snapshot when its ID has changed and then re-arms the timer, and UpdateBitmap
 * ends the cycle by disposing the timer. syncLock keeps saving and stopping from running at the
 * same time.
 */
namespace SolraLor
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.FileRotate;

    internal sealed class DomainProviderGroupAttribute
    {
        /// <summary>
        /// When sync is disabled, netManager, fileRotator and syncPeriod keep their default values,
        /// so FileRotator returns null.
        /// </summary>
        internal DomainProviderGroupAttribute(NetManager netManager)
        {
			if (this.IsEnabled)
			{
				this.netManager = netManager;
				// The rotator is built from the specifier's file path and rotated-file count and
				// logs to this class's trace source.
				this.fileRotator = new FileRotator(new EmulatorLoaderGroupAttribute(FileSyncSpecifier.Instance.FilePath), FileSyncSpecifier.Instance.RotatedFileCount, DomainProviderGroupAttribute.Trace);
				FileRotator.InitialiseFromExistingSequenceNumbers<Snapshot>(MenuEditorGroupAttribute.DeployControl);
				this.syncPeriod = FileSyncSpecifier.Instance.Period;
			}
        }
        public FileRotator FileRotator
        {
            get { return this.fileRotator; }
        }
        private bool IsEnabled
        {
            get { return FileSyncSpecifier.Instance.IsEnabled; }
        }
        public bool HasLoadedInitialSnapshot
        {
            get { return this.hasLoadedInitialSnapshot; }
            private set { this.hasLoadedInitialSnapshot = value; }
        }
        public bool HasPreconfiguredFromSnapshot
        {
            get { return this.hasPreconfiguredFromSnapshot; }
            private set { this.hasPreconfiguredFromSnapshot = value; }
        }
        /// <summary>
        /// Returns true after loading the snapshot or when no files exist, and then starts the
        /// sync timer; false otherwise.
        /// </summary>
        public bool ShowAssembly()
        {
			if (!this.IsEnabled)
			{
				return false;
			}
			// This flag makes the load one-time: a second call logs a warning and returns false
			// without reading any file.
			if (this.HasLoadedInitialSnapshot)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}
			DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
			Snapshot snapshot;
			// value receives the sequence number from the read. A null snapshot with value 0
			// counts as no files, while a null snapshot with a nonzero value counts as a read
			// failure.
			ulong value;
			string filePath;
			using (RotatedFileReadOperation<Snapshot> rotatedFileReadOperation = new RotatedFileReadOperation<Snapshot>(MenuEditorGroupAttribute.DeployControl)
			{
				TraceSource = DomainProviderGroupAttribute.Trace
			})
			{
				snapshot = this.FileRotator.ReadFromRotatedFile<Snapshot>(rotatedFileReadOperation, out value);
				filePath = rotatedFileReadOperation.FilePath;
			}
			// If the snapshotter rejects the snapshot, the method returns false and no timer
			// starts. If there are no files (value 0), it still falls through to start the timer
			// and return true, so syncing begins even with nothing on disk.
			if (snapshot != null)
			{
				if (!this.netManager.Snapshotter.LoadSnapshot(snapshot, new ulong?(value)))
				{
					DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", new object[]
					{
						filePath
					});
					return false;
				}
				this.HasLoadedInitialSnapshot = true;
			}
			else if (value == 0UL)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", new object[]
				{
					(filePath != null) ? filePath : "<none>"
				});
				return false;
			}
			this.StartSyncTimer();
			return true;
        }
        /// <summary>
        /// Uses the same read and the same three-way outcome as ShowAssembly, but calls
        /// PreConfigureFromSnapshot, sets its own flag and never starts the timer. The two flags
        /// are independent, so each method can succeed once.
        /// </summary>
        public bool OrderDialog()
        {
			if (!this.IsEnabled)
			{
				return false;
			}
			if (this.HasPreconfiguredFromSnapshot)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}
			DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
			Snapshot snapshot;
			ulong value;
			string filePath;
			using (RotatedFileReadOperation<Snapshot> rotatedFileReadOperation = new RotatedFileReadOperation<Snapshot>(MenuEditorGroupAttribute.DeployControl)
			{
				TraceSource = DomainProviderGroupAttribute.Trace
			})
			{
				snapshot = this.FileRotator.ReadFromRotatedFile<Snapshot>(rotatedFileReadOperation, out value);
				filePath = rotatedFileReadOperation.FilePath;
			}
			if (snapshot != null)
			{
				if (!this.netManager.Snapshotter.PreConfigureFromSnapshot(snapshot))
				{
					DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", new object[]
					{
						filePath
					});
					return false;
				}
				this.HasPreconfiguredFromSnapshot = true;
			}
			else if (value == 0UL)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", new object[]
				{
					(filePath != null) ? filePath : "<none>"
				});
				return false;
			}
			return true;
        }
        private void StartSyncTimer()
        {
			if (this.syncTimer != null)
			{
				return;
			}
			DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", new object[]
			{
				this.syncPeriod
			});
			// The due time is syncPeriod and the period is infinite, so the timer fires once.
			// OnSyncTimer re-arms it after each save, so ticks never overlap.
			this.syncTimer = new Timer(new TimerCallback(this.OnSyncTimer), null, this.syncPeriod, Timeout.InfiniteTimeSpan);
        }
        private void SaveCurrentSnapshotToFile()
        {
			// This check runs before taking the lock, so a refused tick returns at once and the
			// finally block in OnSyncTimer still re-arms the timer.
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}
			lock (this.syncLock)
			{
				ulong num;
				// The value 1000 is passed to GetCurrentSnapshot, and a null result is treated as
				// the snapshot being locked down, with nothing written.
				Snapshot currentSnapshot = this.netManager.Snapshotter.GetCurrentSnapshot(out num, new int?(1000));
				if (currentSnapshot == null)
				{
					DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}
				// An unchanged ID skips the write. For example, if snapshot 7 was last saved and
				// the current ID is 7, nothing happens; if the current ID is 8, the snapshot is
				// written.
				if (this.lastSavedSnapshotId != null && this.lastSavedSnapshotId.Value == num)
				{
					return;
				}
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", new object[]
				{
					num
				});
				// The write operation carries the snapshot, a serializing delegate and its ID. A
				// read operation is passed alongside so the rotator can verify what it wrote.
				using (RotatedFileWriteOperation<Snapshot> rotatedFileWriteOperation = new RotatedFileWriteOperation<Snapshot>(currentSnapshot, (Snapshot s, string f) => MenuEditorGroupAttribute.AttachConnection(s, f, true), num)
				{
					TraceSource = DomainProviderGroupAttribute.Trace
				})
				{
					using (RotatedFileReadOperation<Snapshot> verifyReadOperation = new RotatedFileReadOperation<Snapshot>(MenuEditorGroupAttribute.DeployControl)
					{
						TraceSource = DomainProviderGroupAttribute.Trace
					})
					{
						if (!this.FileRotator.WriteToRotatedFile(rotatedFileWriteOperation, verifyReadOperation))
						{
							DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", new object[]
							{
								num
							});
						}
						else
						{
							// The ID is recorded only after a successful write, so a failed write
							// is tried again on the next tick even if the snapshot ID has not
							// changed.
							this.lastSavedSnapshotId = new ulong?(num);
						}
					}
				}
			}
        }
        /// <summary>
        /// Disposes the timer under the sync lock but leaves the field set, so StartSyncTimer will
        /// not create a new timer. A callback already running catches the disposed timer in its
        /// finally block.
        /// </summary>
        public void UpdateBitmap()
        {
			// Taking syncLock here makes disposal wait for any save already in progress to finish.
			lock (this.syncLock)
			{
				Timer timer = this.syncTimer;
				if (timer != null)
				{
					timer.Dispose();
				}
			}
        }
        /// <summary>
        /// Catches every exception so a failed save never escapes the thread-pool callback. The
        /// finally block re-arms the timer for the next period unless it has been disposed.
        /// </summary>
        private void OnSyncTimer(object state)
        {
			try
			{
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				this.SaveCurrentSnapshotToFile();
			}
			catch (Exception ex)
			{
				DomainProviderGroupAttribute.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", new object[]
				{
					ex
				});
			}
			finally
			{
				Timer timer = this.syncTimer;
				if (timer != null)
				{
					try
					{
						// Calling Change on a timer that UpdateBitmap has disposed throws
						// ObjectDisposedException. Swallowing it ends the cycle without an error.
						timer.Change(this.syncPeriod, Timeout.InfiniteTimeSpan);
					}
					catch (ObjectDisposedException)
					{
					}
				}
				// Clearing the debug name in finally keeps it from staying on the thread-pool
				// thread whether or not the save failed.
				ThreadManager.ClearDebugName();
			}
        }
        private readonly TimeSpan syncPeriod;
        private Timer syncTimer;
        /// <summary>
        /// This stays null until the first successful save, so the first allowed tick always
        /// writes.
        /// </summary>
        private ulong? lastSavedSnapshotId;
        private readonly NetManager netManager;
        private readonly FileRotator fileRotator;
        private bool hasLoadedInitialSnapshot;
        private bool hasPreconfiguredFromSnapshot;
        private readonly object syncLock = new object();
        /// <summary>
        /// The trace source is static and shared by every instance.
        /// </summary>
        private static readonly TraceSource Trace = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);
    }
}
