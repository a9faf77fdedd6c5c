using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;
using Timer = System.Threading.Timer;
using TimerCallback = System.Threading.TimerCallback;
using Timeout = System.Threading.Timeout;
using File = System.IO.File;
using Path = System.IO.Path;

namespace SolraLor
{
	/// <summary>
	/// Defines a type that saves an SolraLor snapshot to file at regular intervals.
	/// </summary>
	internal sealed class AssistantSite
	{
		/// <summary>
		/// The trace source that is used by this class.
		/// </summary>
		static readonly TraceSource traceSource = new SeverityTraceSource("SolraLor.Snapshotting.FileSync", SourceLevels.Information);

		/// <summary>
		/// The time period between successive saves of the snapshot to file.
		/// </summary>
		readonly TimeSpan period;

		/// <summary>
		/// The timer that triggers saving of the snapshot to file.
		/// </summary>
		Timer syncTimer;

		/// <summary>
		/// The sequence number of the snapshot that was last saved to file.
		/// </summary>
		ulong? lastSavedSequenceNumber;

		/// <summary>
		/// The <see cref="NetManager"/> whose snapshots are saved.
		/// </summary>
		readonly NetManager netManager;

		/// <summary>
		/// The <see cref="FileRotator"/> that manages rotation of the snapshot file.
		/// </summary>
		readonly FileRotator fileRotator;

		/// <summary>
		/// Indicates whether the initial snapshot has been loaded from file.
		/// </summary>
		bool hasLoadedInitialSnapshot;

		/// <summary>
		/// Indicates whether pre-configuration has been performed from file.
		/// </summary>
		bool hasPreconfiguredFromSnapshot;

		/// <summary>
		/// The object used to synchronise saving of the snapshot with halting of the timer.
		/// </summary>
		readonly object syncLock = new object();

		/// <summary>
		/// Initialises a new instance of the <see cref="AssistantSite"/> class with the specified <see cref="NetManager"/>
		/// object.
		/// </summary>
		/// <param name="netManager">
		/// The <see cref="NetManager"/> that is used by this <see cref="AssistantSite"/>.
		/// </param>
		internal AssistantSite( NetManager netManager )
		{
			// When sync is disabled every field stays at its default, so netManager and
			// fileRotator are null and the methods below must return early on IsEnabled before
			// touching them.
			if( IsEnabled )
			{
				this.netManager = netManager;
				fileRotator = new FileRotator( new OptionsAttribute( FileSyncSpecifier.Instance.FilePath ),
											   FileSyncSpecifier.Instance.RotatedFileCount,
											   traceSource );
				// Picks up the sequence numbers of files left by earlier runs, so new saves
				// continue the numbering instead of overwriting the newest file.
				FileRotator.InitialiseFromExistingSequenceNumbers();
				period = FileSyncSpecifier.Instance.Period;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the initial snapshot has been loaded from file.
		/// </summary>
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

		/// <summary>
		/// Gets a value indicating whether pre-configuration has been performed from file.
		/// </summary>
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
		/// Gets the <see cref="FileRotator"/> that is managing rotation of the SolraLor snapshot file.
		/// </summary>
		public FileRotator FileRotator
		{
			get
			{
				return fileRotator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether updating from file is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if updating from file is enabled; otherwise, <c>false</c>.
		/// </value>
		bool IsEnabled
		{
			get
			{
				return FileSyncSpecifier.Instance.IsEnabled;
			}
		}

		/// <summary>
		/// Attempts to load the initial SolraLor snapshot from file and starts the sync-to-file timer.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the snapshot was loaded or no file exists yet; otherwise <c>false</c>.
		/// </returns>
		public bool PublishOutline()
		{
			if( !IsEnabled )
				return false;

			if( HasLoadedInitialSnapshot )
			{
				traceSource.TraceEvent( TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file." );
				return false;
			}

			traceSource.TraceEvent( TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file." );

			var operation = new RotatedFileReadOperation<Snapshot>( LineInfo.JoinEditor, File.Exists, File.Delete )
							{
								TraceSource = traceSource,
							};

			// A null snapshot with a last sequence number of zero means no file existed; a
			// non-zero number means files were found but none could be read.
			Snapshot snapshot = FileRotator.ReadFromRotatedFile( operation, out var lastSequenceNumber, out var filePath );
			if( snapshot != null )
			{
				// If the snapshotter rejects the file the timer is not started, so a bad file is
				// never overwritten by later saves.
				if( !netManager.Snapshotter.LoadSnapshot( snapshot, lastSequenceNumber ) )
				{
					traceSource.TraceEvent( TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath );
					return false;
				}

				HasLoadedInitialSnapshot = true;
			}
			else if( lastSequenceNumber == 0 )
			{
				traceSource.TraceEvent( TraceEventType.Information,
										0,
										"No files available for initial SolraLor snapshot load." );
			}
			else
			{
				traceSource.TraceEvent( TraceEventType.Error,
										0,
										"Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
										filePath ?? "<none>" );
				return false;
			}

			// Reached both after a successful load and when no file exists yet, so a fresh install
			// starts saving straight away.
			StartSyncTimer();

			// Returns true both after loading and when there were no files to read.
			return true;
		}

		/// <summary>
		/// Starts the sync to file timer.
		/// </summary>
		void StartSyncTimer()
		{
			// Guards against a second timer, since calls that reach this point do not set the
			// loaded flag when no file was found.
			if( syncTimer != null )
				return;

			traceSource.TraceEvent( TraceEventType.Verbose,
									0,
									"Starting SolraLor snapshot sync timer with duration {0}.",
									period );

			// One-shot timer with an infinite repeat; the callback rearms it in its finally block,
			// so saves never overlap even when a write takes longer than the period.
			syncTimer = new Timer( new TimerCallback( OnSyncTimerElapsed ), null, period, Timeout.InfiniteTimeSpan );
		}

		/// <summary>
		/// Saves the current SolraLor snapshot to file.
		/// </summary>
		void SaveCurrentSnapshotToFile()
		{
			// Checked outside the lock so a refused sync costs nothing; the timer is still rearmed
			// by the callback.
			if( !FileSyncSpecifier.Instance.MaySyncToFileNow )
			{
				traceSource.TraceEvent( TraceEventType.Verbose,
										0,
										"Specifier indicates that SolraLor snapshot may not be synced to file now." );
				return;
			}

			// Shares the lock with ReplaceGroup so the timer cannot be disposed halfway through a
			// write.
			lock( syncLock )
			{
				// Waits at most 1000 for the snapshot; null means it could not be obtained in that
				// time, and the save is skipped until the next tick.
				Snapshot currentSnapshot = netManager.Snapshotter.GetCurrentSnapshot( out var sequenceNumber, 1000 );
				if( currentSnapshot == null )
				{
					traceSource.TraceEvent( TraceEventType.Warning,
											0,
											"SolraLor snapshot is locked-down; sync-to-file can not be undertaken." );
					return;
				}

				// Skips the write when nothing has changed since the last save, so an idle network
				// does not rotate its files away.
				if( lastSavedSequenceNumber.HasValue &&
					( lastSavedSequenceNumber.Value == sequenceNumber ) )
					return;

				traceSource.TraceEvent( TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber );

				var operation = new RotatedFileWriteOperation<Snapshot>( currentSnapshot,
																		 sequenceNumber,
																		 ( snapshot, path ) => LineInfo.GenerateDialog( snapshot, path, true ),
																		 File.Exists,
																		 File.Delete )
								{
									TraceSource = traceSource,
								};

				if( !FileRotator.WriteToRotatedFile( operation ) )
				{
					traceSource.TraceEvent( TraceEventType.Error,
											0,
											"Failed to save SolraLor snapshot {0} to file.",
											sequenceNumber );
					return;
				}

				// Recorded only after a successful write, so a failed save is retried on the next
				// tick even when the snapshot is unchanged.
				lastSavedSequenceNumber = sequenceNumber;
			}
		}

		/// <summary>
		/// Halts operation of the sync-to-file facility.
		/// </summary>
		public void ReplaceGroup()
		{
			lock( syncLock )
			{
				Timer timer = syncTimer;
				if( timer == null )
					return;

				// The field is left set, so StartSyncTimer will not create a new timer; the
				// callback's Change call on the disposed timer is caught there.
				timer.Dispose();
			}
		}

		/// <summary>
		/// Called when the sync timer elapses.
		/// </summary>
		/// <param name="state">
		/// Reserved.
		/// </param>
		void OnSyncTimerElapsed( object state )
		{
			try
			{
				// Runs on a thread-pool thread, which gets a debug name for the duration of the
				// save and has it cleared in the finally block.
				ThreadManager.AddAndSetDebugName( "SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile" );
				SaveCurrentSnapshotToFile();
			}
			catch( Exception e )
			{
				traceSource.TraceEvent( TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", e );
			}
			finally
			{
				// Rearms the one-shot timer whether or not the save succeeded, so a single failure
				// does not stop later saves.
				try
				{
					syncTimer?.Change( period, Timeout.InfiniteTimeSpan );
				}
				catch( ObjectDisposedException )
				{
					// ReplaceGroup has disposed the timer; syncing has stopped.
				}
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Attempts to create and preconfigure the SolraLor from a snapshot imported from a file.
		/// </summary>
		/// <returns>
		/// <c>true</c> to indicate successful creation and pre-configuration; otherwise <c>false</c>.
		/// </returns>
		public bool CopyTemplate()
		{
			if( !IsEnabled )
				return false;

			if( HasPreconfiguredFromSnapshot )
			{
				traceSource.TraceEvent( TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file." );
				return false;
			}

			traceSource.TraceEvent( TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot." );

			var operation = new RotatedFileReadOperation<Snapshot>( LineInfo.JoinEditor, File.Exists, File.Delete )
			{
				TraceSource = traceSource,
			};

			// Reads the same rotated files as PublishOutline, but it does not start the sync
			// timer.
			Snapshot snapshot = FileRotator.ReadFromRotatedFile( operation, out var lastSequenceNumber, out var filePath );
			if( snapshot != null )
			{
				if( !netManager.Snapshotter.PreConfigureFromSnapshot( snapshot ) )
				{
					traceSource.TraceEvent( TraceEventType.Warning,
											0,
											"Failed to load initial SolraLor snapshot read from \"{0}\".",
											filePath );
					return false;
				}

				HasPreconfiguredFromSnapshot = true;
			}
			else if( lastSequenceNumber == 0 )
			{
				traceSource.TraceEvent( TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load." );
			}
			else
			{
				traceSource.TraceEvent( TraceEventType.Error,
										0,
										"Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
										filePath ?? "<none>" );
				return false;
			}

			return true;
		}
	}
}
