/*
 * Restores a snapshot saved in rotated files at startup, then keeps writing the current snapshot
 * back to those files on a repeating delay. JoinGroup reads a snapshot through the rotator, loads
 * it into snapshotter.Snapshotter with its sequence number, and starts the timer. EditFile does
 * the same read for pre-configuration only and never starts the timer. Each timer tick runs
 * ResolveActivity, which calls UnregisterMenu to write the snapshot only when its sequence number
 * changed, then re-arms the timer. FindPage disposes the timer; it shares syncRoot with
 * UnregisterMenu, so disposal never lands in the middle of a write.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	sealed class AssemblyLayout
	{
		/// <summary>
		/// Delay between the end of one save attempt and the start of the next, because the timer
		/// is one-shot and re-armed after each run.
		/// </summary>
		readonly TimeSpan savePeriod;
		/// <summary>
		/// Stays null until JoinGroup succeeds; StartTimer creates it at most once.
		/// </summary>
		[CanBeNull] Timer saveTimer;

	    [CanBeNull]
        ulong? syncedSnapshotSequenceNumber;
		[NotNull] readonly PRIRORA.SolraLor.NetManager snapshotter;
        [NotNull] readonly FileRotator fileRotator;

		/// <summary>
		/// Set only after a successful load, so a failed load can be tried again and a successful
		/// one cannot be repeated.
		/// </summary>
		bool hasLoadedInitialSnapshot;
		bool hasPreconfiguredFromSnapshot;
		readonly object syncRoot = new object();

		internal AssemblyLayout([NotNull] PRIRORA.SolraLor.NetManager snapshotter)
		{
			// When syncing is disabled, every field keeps its default; JoinGroup and EditFile then
			// return false before touching them, so no timer is ever started.
			if (!Enabled)
				return;

			this.snapshotter = snapshotter;
            fileRotator = new FileRotator(new PaneSettings(FileSyncSpecifier.Instance.FilePath),
                FileSyncSpecifier.Instance.RotatedFileCount, traceSource);
		    // Primed from the files already on disk, using the same deserializer as later reads,
		    // before JoinGroup or EditFile read through it.
		    fileRotator.InitialiseFromExistingSequenceNumbers<Snapshot>(ConfigManager.QuoteSolution);

			savePeriod = FileSyncSpecifier.Instance.Period;
        }

	    static readonly TraceSource traceSource = new SeverityTraceSource(
            "SolraLor.Snapshotting.FileSync", SourceLevels.Information);

	    [NotNull]
	    public FileRotator FileRotator
	    {
	        get { return fileRotator; }
	    }

        bool Enabled
	    {
	        get { return FileSyncSpecifier.Instance.IsEnabled; }
	    }

	    public bool HasLoadedInitialSnapshot
		{
			get { return hasLoadedInitialSnapshot; }
			private set { hasLoadedInitialSnapshot = value; }
		}

		public bool HasPreconfiguredFromSnapshot
		{
			get { return hasPreconfiguredFromSnapshot; }
			private set { hasPreconfiguredFromSnapshot = value; }
		}

		/// <summary>
		/// There are three outcomes. If a snapshot was read, LoadSnapshot must accept it. If no
		/// snapshot came back and the sequence number is 0, this counts as "no files" and the timer
		/// still starts. If no snapshot came back and the sequence number is nonzero, the method
		/// returns false and no timer starts.
		/// </summary>
		public bool JoinGroup()
		{
			if (Enabled == false)
				return false;

			if (HasLoadedInitialSnapshot)
			{
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading initial SolraLor snapshot from file.");
			Snapshot snapshot;
			ulong sequenceNumber;
			string filePath;
			// FilePath is captured inside the using block so the log messages can still name the
			// file after the operation is disposed.
			using (var op = new RotatedFileReadOperation<Snapshot>(ConfigManager.QuoteSolution)
			{
				TraceSource = traceSource
			})
			{
				snapshot = fileRotator.ReadFromRotatedFile(op, out sequenceNumber);
				filePath = op.FilePath;
			}

			if (snapshot != null)
			{
				if (snapshotter.Snapshotter.LoadSnapshot(snapshot, sequenceNumber) == false)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				HasLoadedInitialSnapshot = true;
			}
			else if (sequenceNumber == 0)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else // No snapshot could be read for whatever reason, and we have no idea what the next sequence number should be...
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    filePath ?? "<none>");
			    return false;
			}

		    // Starting the timer in the no-files case lets a fresh install begin writing
		    // snapshots.
		    StartTimer();
            // Returns true both after loading and when there were no files to read.
            return true;
		}

		/// <summary>
		/// Follows the same read and three-way outcome as JoinGroup, but passes only the snapshot
		/// to PreConfigureFromSnapshot, ignores the sequence number and starts no timer. Its flag
		/// is separate from JoinGroup's, so both can succeed once each.
		/// </summary>
		public bool EditFile()
		{
			if (Enabled == false)
				return false;

			if (HasPreconfiguredFromSnapshot)
			{
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Pre-configuration has already been loaded from file.");
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Pre-configuring from SolraLor snapshot.");
			Snapshot snapshot;
			ulong sequenceNumber;
			string filePath;
			using (var op = new RotatedFileReadOperation<Snapshot>(ConfigManager.QuoteSolution) {TraceSource = traceSource})
			{
				snapshot = fileRotator.ReadFromRotatedFile(op, out sequenceNumber);
				filePath = op.FilePath;
			}

			if (snapshot != null)
			{
				if (snapshotter.Snapshotter.PreConfigureFromSnapshot(snapshot) == false)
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
			else // No snapshot could be read for whatever reason, and we have no idea what the next sequence number should be...
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
                    filePath ?? "<none>");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The timer is due after savePeriod and has an infinite period, so it fires once;
		/// ResolveActivity re-arms it. A second call does nothing.
		/// </summary>
		void StartTimer()
		{
			if (saveTimer != null)
				return;

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting SolraLor snapshot sync timer with duration {0}.", savePeriod);
			saveTimer = new Timer(ResolveActivity, null, savePeriod, Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Writes only when the specifier allows it and the current sequence number differs from
		/// the last one written. For example, if 7 was written last and the current number is 7,
		/// nothing is written; if it is 8, the file is written and 8 is recorded.
		/// </summary>
		void UnregisterMenu()
		{
			if (!FileSyncSpecifier.Instance.MaySyncToFileNow)
			{
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

			lock (syncRoot)
			{
				ulong sequenceNumber;
				// A null result means no snapshot was obtained within the 1000 passed here, so
				// this tick is skipped.
				var snapshot = snapshotter.Snapshotter.GetCurrentSnapshot(out sequenceNumber, 1000);
				if (snapshot == null)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "SolraLor snapshot is locked-down; sync-to-file can not be undertaken.");
					return;
				}

			    if (syncedSnapshotSequenceNumber.HasValue && syncedSnapshotSequenceNumber.Value == sequenceNumber)
			        return;

                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Saving SolraLor snapshot {0} to file.", sequenceNumber);
			    // Writes go through ConfigManager.AddWindow; compareOp gives the rotator a reader
			    // that uses the same deserializer as the loads.
			    using (var writeOp = new RotatedFileWriteOperation<Snapshot>(snapshot, (s, path) => ConfigManager.AddWindow(s, path, true), sequenceNumber) {TraceSource = traceSource})
			    using (var compareOp = new RotatedFileReadOperation<Snapshot>(ConfigManager.QuoteSolution) {TraceSource = traceSource})
			    {
			        if (!fileRotator.WriteToRotatedFile(writeOp, compareOp))
			        {
			            traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot {0} to file.", sequenceNumber);
			            return;
			        }
			    }

                // Recorded only after a successful write, so a failed write is retried on the next
                // tick.
                syncedSnapshotSequenceNumber = sequenceNumber;
			}
		}

		/// <summary>
		/// Disposal happens under syncRoot, so a write in progress finishes first; a callback that
		/// fires afterwards hits ObjectDisposedException on Change, which ends the cycle.
		/// </summary>
		public void FindPage()
		{
			lock (syncRoot)
			{
				var t = saveTimer;
				if (t == null)
					return;
				t.Dispose();
			}
		}

		/// <summary>
		/// Every exception is caught, so the finally block always re-arms the timer; the next run
		/// starts savePeriod after this one ends, so runs never overlap.
		/// </summary>
		void ResolveActivity([CanBeNull] object state /*ignored*/)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				UnregisterMenu();
			}
			catch (Exception e)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save SolraLor snapshot to file because {0}", e);
			}
			finally
			{
				var t = saveTimer;
				if (t != null)
				{
					try
					{
						t.Change(savePeriod, Timeout.InfiniteTimeSpan);
					}
					catch (ObjectDisposedException)
					{
						// FindPage has disposed the timer; the cycle ends here.
					}
				}
				ThreadManager.ClearDebugName();
			}
		}
	}
}
