using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// Service takes care of automatically loading and periodically re-saving network snapshots to a specified file.
    /// </summary>
    /// <threadsafety instance="true"/>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DriveCollectionBuilderType
	{
		#region Interface
		/// <summary>
		/// Initialise new instance of the file sync service.
		/// </summary>
		/// <param name="specifier"><see cref="ISpecifiesFileSync"/> instance that knows the settings for the file sync.</param>
		/// <param name="snapshotter"><see cref="Snapshotter"/> instance that is able to load and save snapshots from and to a file.</param>
		[ImportingConstructor]
        DriveCollectionBuilderType([Import(AllowDefault = true)] ISpecifiesFileSync specifier, Snapshotter snapshotter)
        {
			// Without a specifier the instance stays inert: no rotator or snapshotter is kept, and
			// DeleteFunction returns false.
			if (specifier == null)
				return;

	        hasSpecifier = true;

            this.specifier   = specifier;
            this.snapshotter = snapshotter;
	        rotator = new FileRotator(new DriveDictionaryBuilderType(specifier.FilePath), specifier.RotatedFileCount, SeverityTraces.SystemEventTrace);

            // Existing rotated files are read at construction so the rotator knows their sequence
            // numbers before the first write.
            rotator.InitialiseFromExistingSequenceNumbers<Snapshot>(ServerOptionsBuilderType.IncreaseProcess);

            this.period = specifier.Period;
        }
        #endregion

        #region Implementation
        /// <summary>
        /// <see cref="TraceSource"/> used for tracing messages of this instance.
        /// </summary>
        static readonly TraceSource EVENT = SeverityTraces.SystemEventTrace;

        /// <summary>
        /// Timer instance used for automatically saving the current snapshot to file after a given amount of time has elapsed.
        /// </summary>
        Timer timer;

        /// <summary>
        /// Control object used for synchronised access to internal resources.
        /// </summary>
        readonly object syncRoot = new object();

        /// <summary>
        /// Backup file settings this instance must comply with.
        /// </summary>
        readonly ISpecifiesFileSync specifier;

        /// <summary>
        /// <see cref="FileRotator"/> to use to access, synchronise, and maintain the rotated backup files.
        /// </summary>
        readonly FileRotator rotator;

	    /// <summary>
	    /// Snapshotter interface of the node this instance monitors.
	    /// </summary>
	    readonly Snapshotter snapshotter;

        /// <summary>
        /// Period after which to save the current snapshot of the monitored node to file.
        /// </summary>
        readonly TimeSpan period;

	    /// <summary>
	    /// Flag that indicates whether a specifier was provided and therefore this service may perform work other than checking whether it can do any.
	    /// </summary>
	    readonly bool hasSpecifier;

		/// <summary>
		/// Sequence number of the latest snapshot written to file to prevent persisting the same snapshot twice.
		/// </summary>
		ulong? lastSavedSequence;

		/// <summary>
		/// Returns whether the initial snapshot load from file has been completed.
		/// </summary>
		bool hasLoadedInitialSnapshot;
		#endregion

        #region Implementation
        /// <summary>
        /// Loads the initial snapshot from file and starts the sync timer.
        /// </summary>
        public bool DeleteFunction()
        {
			if (hasSpecifier == false)
				return false;

			// The initial load runs at most once; repeated calls only log a warning.
			if (HasLoadedInitialSnapshot)
			{
				EVENT.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}

			EVENT.TraceEvent(TraceEventType.Information, 0, "Loading initial SolraLor snapshot from file.");

	        Snapshot snapshot;
	        ulong    sequence;
	        string filePath;

			// The read operation is disposed before the snapshot is applied; only its file path is
			// kept for messages.
			using (var op = new RotatedFileReadOperation<Snapshot>(ServerOptionsBuilderType.IncreaseProcess) { TraceSource = EVENT })
	        {
		        snapshot = rotator.ReadFromRotatedFile(op, out sequence);
				filePath = op.FilePath;
	        }

			if (snapshot != null)
	        {
		        // A snapshot that cannot be applied stops startup without starting the timer.
		        if (snapshotter.LoadSnapshot(snapshot, sequence) == false)
				{
					EVENT.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

			    HasLoadedInitialSnapshot = true;

			}
	        else
	        {
				// Sequence zero means no backup files existed, which counts as a normal fresh
				// start and still starts the timer.
				if (sequence == 0)
				{
					EVENT.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
				}
				else
				{
					// Files existed but none could be read; the timer stays off so unreadable
					// backups are not overwritten.
					EVENT.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
					return false;
				}
			}

            StartTimer();

            // True both after loading and when there were no files to read.
            return true;
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        void StartTimer()
        {
            if (timer != null)
                return;
            
            EVENT.TraceEvent(TraceEventType.Information, 0, "Starting SolraLor snapshot sync timer with duration {0}.", period);
            // The timer fires once; OnTimerElapsed re-arms it after each save, so saves never
            // overlap.
            timer = new Timer(OnTimerElapsed, null, period, Timeout.InfiniteTimeSpan);
        }
		
		/// <summary>
		/// Saves the current snapshot of the monitored node to file if (a) the current snapshot indeed differs from what has already been persisted; and (b) the snapshot specifier allows syncing to file.
		/// </summary>
		void SaveCurrentSnapshotToFile()
		{			
			// This check runs outside the lock and skips the whole round, which the next timer
			// tick retries.
			if (specifier.MaySyncToFileNow == false)
			{
				EVENT.TraceEvent(TraceEventType.Information, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

	        ulong sequence;

			lock (syncRoot)
			{
				Snapshot snapshot = snapshotter.GetCurrentSnapshot(out sequence);
				// An unchanged sequence number means nothing new to persist, so no file is
				// written.
				if (lastSavedSequence != null && (ulong) lastSavedSequence == sequence)
					return;

				EVENT.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequence);

				var op = new RotatedFileWriteOperation<Snapshot>(snapshot, SaveSnapshotToFile, sequence) { TraceSource = EVENT };
				using (op)
				{
					// The read operation is passed along with the write so the rotator can restore
					// from file if the write fails.
					using (var undoOp = new RotatedFileReadOperation<Snapshot>(ServerOptionsBuilderType.IncreaseProcess) { TraceSource = EVENT })
                    if (rotator.WriteToRotatedFile(op, undoOp) == false)
					{
						EVENT.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequence);
						return;
					}
				}

				// Set only after a successful write, so a failed save is retried on the next tick.
				lastSavedSequence = sequence;
			}
		}
	    #endregion

        #region ISnapshotSyncService Members

	    /// <summary>
	    /// Stops the service by preventing it from automatically saving the snapshot of the monitored node.
	    /// </summary>
	    public void PublishQueue()
        {
			// Disposes under the same lock as saving, so a save in progress finishes first; the
			// field is then cleared.
			lock (syncRoot)
			{
				if (timer != null)
					timer.Dispose();
				timer = null;
			}
        }

	    /// <summary>
	    /// Gets the <see cref="FileRotator"/> used for reading from and writing to backup files.
	    /// </summary>
	    public FileRotator EnableAspect
	    {
		    get { return rotator; }
	    }

	    /// <summary>
	    /// Gets whether this instance was created with a valid specifier for file sync.
	    /// 
	    /// If false, all property getters and methods will do nothing (return null-values and always fail).
	    /// </summary>
	    public bool DeleteClient
	    {
		    get { return hasSpecifier; }
	    }

		/// <summary>
		/// Gets whether the initial snapshot has been loaded and the sync timer must have been started.
		/// </summary>
		public bool HasLoadedInitialSnapshot
		{
			get { return hasLoadedInitialSnapshot; }
			private set { hasLoadedInitialSnapshot = value; }
		}

	    #endregion

	    #region Implementation
		/// <summary>
		/// Resolves into a call of <see cref="SaveCurrentSnapshotToFile"/>.
		/// </summary>
		/// <param name="state">Not used.</param>
		void OnTimerElapsed(object state)
		{
			try
			{
				// The debug name marks the pool thread while saving and is cleared in the finally
				// block.
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				SaveCurrentSnapshotToFile();
			}
			catch (Exception ex)
			{
				// Every exception is caught so a failed save never ends the periodic cycle.
				EVENT.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", ex);
			}
			finally
			{
				// The timer is re-armed even after failures, unless the service has been stopped.
				lock (syncRoot)
				{
					if (timer != null)
						timer.Change(period, Timeout.InfiniteTimeSpan);
				}
				ThreadManager.ClearDebugName();
			}
		}

	    static bool SaveSnapshotToFile(Snapshot currentNode, string filePath)
	    {
		    // Overwrite is required because rotated files are reused.
		    return ServerOptionsBuilderType.ClearCommand(currentNode, filePath, overwrite: true);
	    }
		#endregion
    }
}
