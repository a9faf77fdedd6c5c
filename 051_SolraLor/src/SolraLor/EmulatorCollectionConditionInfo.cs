using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.FileRotate;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Coordinates loading of snapshot from file on initialisation, and periodic overwriting of snapshot to file.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	internal sealed class EmulatorCollectionConditionInfo
	{
		#region Fields

		#region Static Fields

		/// <summary>
		/// TraceSource for this class.
		/// </summary>
		private static readonly TraceSource trace = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		#endregion

		/// <summary>
		/// Provides information about sync-to the snapshot output file.
		/// </summary>
		private readonly ISpecifiesFileSync fileSyncSpecifier;

		/// <summary>
		/// Used to obtain current SolraLor snapshot when required to overwrite file.
		/// </summary>
		private readonly Snapshotter snapshotter;

		/// <summary>
		/// Handles reading and writing the snapshot file.
		/// </summary>
		private readonly FileRotator fileRotator;

		/// <summary>
		/// Period of the periodic timer that causes the snapshot file to be overwritten.
		/// </summary>
		private readonly TimeSpan syncPeriod;

		/// <summary>
		/// If <c>true</c>, snapshotting is required.
		/// </summary>
		private readonly bool isSnapshottingRequired;

		/// <summary>
		/// Used to lock the synchroniser if required.
		/// </summary>
		private readonly object syncLock = new object();

		/// <summary>
		/// Internal synchronisation timer that periodically overwrites the snapshot file if required.
		/// </summary>
		private Timer syncTimer;

		/// <summary>
		/// Sequence number of the snapshot most recently written successfully to file.
		/// </summary>
		private ulong? lastSavedSequenceNumber;

		/// <summary>
		/// Backing field for <see cref="HasLoadedInitialSnapshot"/>.
		/// </summary>
		private bool hasLoadedInitialSnapshot;

		/// <summary>
		/// Backing field for <see cref="HasPreconfiguredFromSnapshot"/>.
		/// </summary>
		private bool hasPreconfiguredFromSnapshot;

		#endregion

		#region Constructor

		/// <summary>
		/// MEF creates one shared instance. When no ISpecifiesFileSync export exists the specifier
		/// is null, every field stays at its default and ListBuilder is false, so ClosePage and
		/// NavigateCondition return false straight away.
		/// </summary>
		[ImportingConstructor]
		private EmulatorCollectionConditionInfo([Import(AllowDefault = true)] ISpecifiesFileSync specifier, Snapshotter snapshotter)
		{
			// Bail out if no valid specifier to specify encoding
			if (specifier == null)
				return;

			// Save stuff
			isSnapshottingRequired = true;
			fileSyncSpecifier = specifier;
			this.snapshotter = snapshotter;
			// The rotator is built before the existing files are scanned, because the scan below
			// needs it to pick up the sequence numbers already on disk.
			fileRotator = new FileRotator(new StoreSiteConditionInfo(specifier.FilePath), specifier.RotatedFileCount, trace);
			fileRotator.InitialiseFromExistingSequenceNumbers(PathManagerConditionInfo.LoadCondition);
			syncPeriod = specifier.Period;
		}

		#endregion

		#region Properties

		/// <summary>
		/// File rotation utility.
		/// </summary>
		public FileRotator GenerateContext { get { return fileRotator; } }

		/// <summary>
		/// If <c>true</c>, snapshotting is required.
		/// </summary>
		public bool ListBuilder { get { return isSnapshottingRequired; } }

		/// <summary>
		/// If <c>true</c>, snapshot has previously been loaded from snapshot read by call to <see cref="ClosePage"/>.
		/// </summary>
		public bool HasLoadedInitialSnapshot
		{
			get { return hasLoadedInitialSnapshot; }
			private set
			{ hasLoadedInitialSnapshot = value; }
		}

		/// <summary>
		/// If <c>true</c>, snapshot has previously been pre-configured from snapshot read by call to <see cref="NavigateCondition"/>.
		/// </summary>
		public bool HasPreconfiguredFromSnapshot
		{
			get { return hasPreconfiguredFromSnapshot; }
			private set
			{ hasPreconfiguredFromSnapshot = value; }
		}

		#endregion

		#region API

		/// <summary>
		/// Loads the initial snapshot and then starts the periodic save. It returns true after a
		/// load and when no files exist. When no files exist it still starts the timer, so that a
		/// first file gets written.
		/// </summary>
		public bool ClosePage()
		{
			// Bail out if no snapshotting configured
			if (isSnapshottingRequired == false)
				return false;

			// Bail out if snapshot already loaded
			if (HasLoadedInitialSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}

			trace.TraceEvent(TraceEventType.Information, 0, "Loading initial SolraLor snapshot from file.");

			// Load snapshot from output file.  This *has* to succeed.
			Snapshot snapshot;
			ulong sequenceNumber;
			string filePath;
			using(var readOperation = new RotatedFileReadOperation<Snapshot>(PathManagerConditionInfo.LoadCondition){TraceSource = trace})
			{
				// A null snapshot with a sequence number of 0 means no rotated file was found. A
				// null snapshot with any other number means files existed but none could be read.
				snapshot = fileRotator.ReadFromRotatedFile(readOperation, out sequenceNumber);
				filePath = readOperation.FilePath;
			}

			// Act depending on read result
			if (snapshot != null)
			{
				// On a failed load the timer is not started and HasLoadedInitialSnapshot stays
				// false, so a later call may try again.
				if (snapshotter.LoadSnapshot(snapshot, sequenceNumber) == false)
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				// Mark snapshot as loaded
				HasLoadedInitialSnapshot = true;
			}
			else if (sequenceNumber == 0)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
				return false;
			}

			// Schedule periodic overwrite
			StartSyncTimer();

			return true;
		}

		/// <summary>
		/// Works like ClosePage but only pre-configures from the snapshot. It never starts the sync
		/// timer, and it returns true when the snapshot was applied or when no files exist.
		/// </summary>
		public bool NavigateCondition()
		{
			// Bail out if no snapshotting configured
			if (isSnapshottingRequired == false)
				return false;

			// Bail out if snapshot already pre-configured
			if (HasPreconfiguredFromSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}

			trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor snapshot.");

			// Load snapshot from output file.  This *has* to succeed.
			Snapshot snapshot;
			ulong sequenceNumber;
			string filePath;
			using(var readOperation = new RotatedFileReadOperation<Snapshot>(PathManagerConditionInfo.LoadCondition){TraceSource = trace})
			{
				snapshot = fileRotator.ReadFromRotatedFile(readOperation, out sequenceNumber);
				filePath = readOperation.FilePath;
			}

			// Act depending on read result
			if (snapshot != null)
			{
				// Unlike ClosePage, the sequence number is not passed on here, so the
				// snapshotter's sequence is left unchanged.
				if (snapshotter.PreConfigureFromSnapshot(snapshot) == false)
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				// Mark snapshot as loaded
				HasPreconfiguredFromSnapshot = true;
			}
			else if (sequenceNumber == 0)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.", filePath ?? "<none>");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Starts sync timer.
		/// </summary>
		private void StartSyncTimer()
		{
			// Bail out if already started.
			if (syncTimer != null)
				return;

			trace.TraceEvent(TraceEventType.Information, 0, "Starting SolraLor snapshot sync timer with duration {0}.", syncPeriod);
			// This is a one-shot timer with an infinite period. OnSyncTimer re-arms it after each
			// run, so two saves can never overlap even when a save takes longer than syncPeriod.
			syncTimer = new Timer(OnSyncTimer, null, syncPeriod, Timeout.InfiniteTimeSpan);
		}


		/// <summary>
		/// Synchronisation routine.
		/// </summary>
		private void SaveCurrentSnapshotToFile()
		{
			// Check whether snapshot may be synced-to file
			if (fileSyncSpecifier.MaySyncToFileNow == false)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

			// Obtain up to date snapshot from SolraLor, give locking implications
			ulong snapshotSequenceNumber;
			// The lock makes saving and OrderWindow mutually exclusive, so the timer cannot be
			// disposed partway through a write.
			lock(syncLock)
			{
				// Obtain snapshot
				Snapshot snapshot = snapshotter.GetCurrentSnapshot(out snapshotSequenceNumber, 1000);
				if (snapshot == null)
				{
					trace.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}

				// Check whether already synced
				if (lastSavedSequenceNumber != null && lastSavedSequenceNumber.Value == snapshotSequenceNumber)
					return;

				// Save snapshot to disk
				trace.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", snapshotSequenceNumber);
				// The rotator writes the snapshot and then reads it back with readBackOperation.
				// lastSavedSequenceNumber only advances when that whole round trip succeeds, so a
				// failed write is retried on the next cycle.
				using(var writeOperation = new RotatedFileWriteOperation<Snapshot>(snapshot, (snapshotToSave, path) => PathManagerConditionInfo.ReplaceControl(snapshotToSave, path, true), snapshotSequenceNumber) {TraceSource = trace})
				using(var readBackOperation = new RotatedFileReadOperation<Snapshot>(PathManagerConditionInfo.LoadCondition) {TraceSource = trace})
				{
					if (fileRotator.WriteToRotatedFile(writeOperation, readBackOperation) == false)
					{
						trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", snapshotSequenceNumber);
						return;
					}
				}

				// Update saved snapshot sequence number
				lastSavedSequenceNumber = snapshotSequenceNumber;
			}
		}

		/// <summary>
		/// Stops the sync timer.
		/// </summary>
		public void OrderWindow()
		{
			// Disposing the timer stops future cycles. The field is not set to null, so the
			// finally block in OnSyncTimer may still call Change on the disposed timer, which it
			// catches.
			lock(syncLock)
			{
				if (syncTimer != null)
					syncTimer.Dispose();
			}
		}

		/// <summary>
		/// Callback invoked by periodic timer to sync-to snapshot.
		/// </summary>
		/// <param name="state">Call-back state (unused).</param>
		private void OnSyncTimer(object state)
		{
			// Set thread name and forward to instance-scope sync-to-file routine
			try
			{
				// Exceptions are caught and traced here so that one failed save cannot take down
				// the timer thread, and the next cycle is still scheduled.
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				SaveCurrentSnapshotToFile();
			}
			catch(Exception e)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", e);
			}

			// Schedule next cycle
			finally
			{
				// Re-arming here in the finally block keeps the periodic save going even after a
				// failed or skipped cycle.
				if (syncTimer != null)
				{
					try
					{
						syncTimer.Change(syncPeriod, Timeout.InfiniteTimeSpan);
					}
					catch(ObjectDisposedException)
					{
						// Timer was stopped by OrderWindow; no further cycle is scheduled.
					}
				}

				ThreadManager.ClearDebugName();
			}
		}

		#endregion
	}
}
