using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using Utils;

namespace SolraLor
{
	/// <summary>
	/// Takes care of syncing the current SolraLor environment to file in a timer routine, using a given
	/// <see cref="ISpecifiesFileSync"/> object.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	[SuppressMessage(
		"Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
		Justification = "Timer is disposed when syncing is stopped.")]
	internal sealed class ComponentQueueRegistryTree
	{
		private readonly ISpecifiesFileSync fileSyncSpecifier;
		private readonly Snapshotter snapshotter;
		private readonly NodeSiteStubLoader snapshotFiles;
		private readonly TimeSpan syncPeriod;
		private readonly Boolean isEnabled;
		private Timer syncTimer;
		private ulong? lastSavedVersion;
		private readonly object syncRoot = new object();

		[ImportingConstructor]
		private ComponentQueueRegistryTree(
			[Import(AllowDefault = true)] ISpecifiesFileSync fileSyncSpecifier, Snapshotter snapshotter)
		{
			// Without a specifier every field stays at its default and syncing stays off;
			// LoadWindow reports false.
			if (fileSyncSpecifier == null) return;

			isEnabled = true;
			this.fileSyncSpecifier = fileSyncSpecifier;
			this.snapshotter = snapshotter;
			this.snapshotFiles = new NodeSiteStubLoader(
				new ActionTableRegistryTree(fileSyncSpecifier.FilePath),
				fileSyncSpecifier.RotatedFileCount, Severity.OutlineConverterRegistryTree.SystemEventTrace);
			// The same deserializer is used at start-up as in QuoteSymbol.
			this.snapshotFiles.LoadControl<Snapshot>(SelectionServiceRegistryTree.DetachBookmark);
			this.syncPeriod = fileSyncSpecifier.Period;
		}

		private static readonly TraceSource trace = Severity.OutlineConverterRegistryTree.SystemEventTrace;

		private Boolean hasLoadedInitialSnapshot;

		/// <summary>
		/// Gets the wrapper around serialization to file using a set of files (rotating files in the dynamic case).
		/// </summary>
		public NodeSiteStubLoader SortForm
		{
			get { return this.snapshotFiles; }
		}

		/// <summary>
		/// Gets whether syncing to file is enabled for the current
		/// <see cref="ComponentQueueRegistryTree"/>.
		/// </summary>
		/// <value>
		/// Whether a file sync specifier was supplied to the current
		/// <see cref="ComponentQueueRegistryTree"/>.
		/// </value>
		public Boolean LoadWindow
		{
			get { return this.isEnabled; }
		}

		/// <summary>
		/// Gets a value that indicates whether an initial snapshot has been
		/// loaded from the synchronization file by the current instance.
		/// </summary>
		/// <value>
		/// Returns <b>true</b> if an initial snapshot has been loaded from the
		/// synchronization file by the current instance; otherwise, <b>false</b>.
		/// </value>
		public Boolean HasLoadedInitialSnapshot
		{
			get { return this.hasLoadedInitialSnapshot; }
			private set { this.hasLoadedInitialSnapshot = value; }
		}

		/// <summary>
		/// Loads the initial SolraLor snapshot from file and starts a timer routine that saves the
		/// current snapshot to file every synchronization period.
		/// </summary>
		public Boolean QuoteSymbol()
		{
			if (!this.LoadWindow) return false;
			if (this.HasLoadedInitialSnapshot)
			{
				trace.TraceEvent(TraceEventType.Warning, 0, "Initial snapshot has already been loaded from file.");
				return false;
			}
			trace.TraceEvent(TraceEventType.Information, 0, "Loading initial SolraLor snapshot from file.");
			ulong version;
			Snapshot snapshot;
			String filePath;
			using (var snapshotLoader = new StoreSerializerStubLoader<Snapshot>(SelectionServiceRegistryTree.DetachBookmark) { TraceSource = trace })
			{
				snapshot = this.snapshotFiles.SplitStore(snapshotLoader, out version);
				filePath = snapshotLoader.FilePath;
			}

			if (snapshot != null)
			{
				// The file version goes with the snapshot so the snapshotter can keep track of its
				// own versioning.
				if (!this.snapshotter.LoadSnapshot(snapshot, version))
				{
					trace.TraceEvent(
						TraceEventType.Warning, 0, 
						"Failed to load initial SolraLor snapshot read from \"{0}\".", filePath);
					return false;
				}

				HasLoadedInitialSnapshot = true;
			}
			else if (version == 0)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "No files available for initial SolraLor snapshot load.");
			}
			else
			{
				// Files exist but none gave a valid snapshot, so the timer is held back to avoid
				// overwriting them.
				trace.TraceEvent(
					TraceEventType.Error, 0,
					"Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started.",
					filePath ?? "<none>");
				return false;
			}
			
			this.StartSyncTimer();
			return true;
		}

		private void StartSyncTimer()
		{
			// Guard against starting a second timer.
			if (this.syncTimer != null)
				return;
			trace.TraceEvent(
				TraceEventType.Information, 0, "Starting SolraLor snapshot sync timer with duration {0}.",
				this.syncPeriod);
			// One-shot period; OnSyncTimer re-arms it only after a save finishes, so saves never
			// overlap.
			this.syncTimer = new Timer(this.OnSyncTimer, null,
				this.syncPeriod, Timeout.InfiniteTimeSpan);
		}

		private void SaveCurrentSnapshotToFile()
		{
			if (!this.fileSyncSpecifier.MaySyncToFileNow)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Specifier indicates that SolraLor snapshot may not be synced to file now.");
				return;
			}

			ulong version;
			// Same lock as CheckMenuItem, so disposal cannot interleave with a save.
			lock (this.syncRoot)
			{
				var snapshot = this.snapshotter.GetCurrentSnapshot(out version);
				// Skips the write when the version matches the last saved one, for example a
				// repeat 42 after 42.
				if (this.lastSavedVersion.HasValue && this.lastSavedVersion.Value == version) return;

				trace.TraceEvent(
					TraceEventType.Verbose, 0,
					"Saving SolraLor snapshot {0} to file.", version);

				Func<Snapshot, String, bool> handler =
					(s, path) => SelectionServiceRegistryTree.TestStream(s, path, true);
				using (var snapshotSaver = new LineSettingsStubLoader<Snapshot>(snapshot, handler, version) { TraceSource = trace })
					using (var snapshotLoader = new StoreSerializerStubLoader<Snapshot>(SelectionServiceRegistryTree.DetachBookmark) { TraceSource = trace })
					{
						if (!this.snapshotFiles.DisconnectDialog(snapshotSaver, snapshotLoader))
						{
							trace.TraceEvent(
								TraceEventType.Error, 0,
								"Failed to save SolraLor snapshot {0} to file.", version);
							return;
						}
					}

				// Recorded only after a save succeeds, so a failed version is tried again next
				// tick.
				this.lastSavedVersion = version;
			}
		}
		
		/// <summary>
		/// Disables saving SolraLor snapshots to a file.
		/// </summary>
		public void CheckMenuItem()
		{
			lock (this.syncRoot)
			{
				if (this.syncTimer != null)
					this.syncTimer.Dispose();
			}
		}

		private void OnSyncTimer(Object state)
		{
			try
			{
				// Paired with the DisconnectDialog call in finally, which runs even when the save
				// throws.
				StoreEventArgsStubLoader.SplitStore("SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
				this.SaveCurrentSnapshotToFile();
			}
			catch (Exception ex)
			{
				trace.TraceEvent(
					TraceEventType.Error, 0,
					"Failed to save SolraLor snapshot to file because {0}", ex);
			}
			finally
			{
				// The timer is re-armed even after a failure, so one bad save does not stop
				// syncing.
				try
				{
					if (this.syncTimer != null)
						this.syncTimer.Change(this.syncPeriod, Timeout.InfiniteTimeSpan);
				}
				catch (ObjectDisposedException)
				{
					// CheckMenuItem has disposed the timer; syncing has stopped.
				}
				StoreEventArgsStubLoader.DisconnectDialog();
			}
		}
	}
}
