/*
 * Periodically writes the current Snapshotter snapshot to rotated files and loads the newest
 * usable one back at startup. MEF creates one shared instance. It only becomes active when an
 * ISpecifiesFileSync is imported, and without one every field stays at its default and
 * SortReference returns false. SortReference must run first: only after a successful load, or
 * after finding no files, does it start a one-shot timer. Each timer callback saves the snapshot
 * under _timerLock and then re-arms the timer, so saves never overlap and are spaced one Period
 * after the previous save finishes. InsertSymbol stops the cycle by disposing the timer.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using Severity;
using Utils;
using static Severity.TemplateCollectionServerLayout;

namespace SolraLor
{
    /// <summary>
    /// Synchronizes SolraLor <see cref="Snapshot"/>s to/from file.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CommandStreamServerLayout
    {
        static readonly TraceSource _solraLorTraceSource = SystemEventTrace;

        readonly ISpecifiesFileSync _specifier;
        readonly Snapshotter _snapshotter;
        readonly ViewDictionaryServerLayout _viewDictionaryServerLayout;
        /// <summary>
        /// Shared by AttachNode and InsertSymbol. Disposing the timer therefore waits until any
        /// save already in progress has finished.
        /// </summary>
        readonly object _timerLock = new object();

        readonly TimeSpan _timerDueTime;
        Timer _syncToFileTimer;
        /// <summary>
        /// Id of the last snapshot written successfully. It stays null until the first successful
        /// save, so the first tick always writes, even if the snapshot was just loaded from file.
        /// </summary>
        ulong? _lastFileSyncedSnapshotId;
        bool _hasLoadedInitialSnapshot;
        readonly bool _isActive;

        #region Properties

        public ViewDictionaryServerLayout DisableWindow
            => _viewDictionaryServerLayout;

        /// <summary>
        /// Whether this synchronizer is active, i.e. a file sync specifier was provided.
        /// </summary>
        public bool ExitActivator => _isActive;

        /// <summary>
        /// Whether an initial snapshot has already been loaded from file.
        /// </summary>
        public bool HasLoadedInitialSnapshot
        {
            get { return _hasLoadedInitialSnapshot; }
            private set { _hasLoadedInitialSnapshot = value; }
        } 
        #endregion
        #region Constructors

        [ImportingConstructor]
        private CommandStreamServerLayout(
        [Import(AllowDefault = true)] ISpecifiesFileSync specifier
      , Snapshotter snapshotter)
        {
            // With no specifier, the layout stays inactive: _viewDictionaryServerLayout,
            // _snapshotter and _specifier remain null, and ExitActivator reports false.
            if (specifier == null)
            {
                return;
            }

            _isActive = true;
            _specifier = specifier;
            _snapshotter = snapshotter;
            _viewDictionaryServerLayout = new ViewDictionaryServerLayout(
                new DriveSerializerServerLayout(specifier.FilePath)
              , specifier.RotatedFileCount
              , SystemEventTrace);
            // Registers ConditionServiceServerLayout.SearchPartition, the file-to-Snapshot reader,
            // with the rotated file set.
            _viewDictionaryServerLayout.QuoteReference(ConditionServiceServerLayout.SearchPartition);
            _timerDueTime = specifier.Period;
        } 
        #endregion
        #region Methods
        /// <summary>
        /// Performs an initial load of a snapshot from previously synchronized files.
        /// Starts synchronization timer if <see cref="ExitActivator"/> is <code>true</code>, and eventually synchronizes snapshot state to
        /// file.
        /// </summary>
        public bool SortReference()
        {
            // An inactive instance never loads and never starts the timer.
            if (!ExitActivator) return false;

            if (_hasLoadedInitialSnapshot)
            {
                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Warning
                  , 0
                  , "Initial snapshot has already been loaded from file.");
                return false;
            }
            _solraLorTraceSource.TraceEvent(
                TraceEventType.Information
              , 0
              , "Loading initial SolraLor snapshot from file.");
            ulong snapshotId;
            Snapshot snapshot;
            string filePath;

            using (var sr = new BitmapSettingsServerLayout<Snapshot>(ConditionServiceServerLayout.SearchPartition) { TraceSource = _solraLorTraceSource })
            {
                // DisableWindow returns the snapshot it read and reports its id. A null snapshot
                // with id 0 is treated below as "no files", and a null snapshot with any other id
                // as "files present but none usable".
                snapshot = _viewDictionaryServerLayout.DisableWindow(sr, out snapshotId);
                filePath = sr.FilePath;
            }

            if (snapshot != null)
            {
                if (!_snapshotter.LoadSnapshot(snapshot, snapshotId))
                {
                    _solraLorTraceSource.TraceEvent(
                        TraceEventType.Warning
                      , 0
                      , "Failed to load initial SolraLor snapshot read from \"{0}\"."
                      , filePath);
                    return false;
                }
                // The flag is set only here. After a "no files" result it stays false, so a later
                // call may try loading again; StartTimer's null check still keeps a single timer.
                HasLoadedInitialSnapshot = true;
            }
            else if (snapshotId == 0)
            {
                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Information
                  , 0
                  , "No files available for initial SolraLor snapshot load.");
            }
            else
            {
                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Error
                  , 0
                  , "Failed to obtain any valid SolraLor snapshot from file {0}; sync-to-file routine will not be started."
                  , filePath ?? "<none>");
                // Returning here means no timer is started, so nothing is written over the
                // existing files.
                return false;
            }
            StartTimer();
            
            // Returns true both after loading and when there were no files to read.
            return true;
        }

        private void StartTimer()
        {
            if (_syncToFileTimer != null) return;
            _solraLorTraceSource.TraceEvent(
                TraceEventType.Information
              , 0
              , "Starting SolraLor snapshot sync timer with duration {0}."
              , _timerDueTime);
            // The period is Infinite, so the timer fires once. checkStateAndSyncToFile re-arms it
            // after each run. With a 30 s Period and a save that takes 2 s, the next save starts
            // about 32 s after the previous one began.
            _syncToFileTimer = new Timer(
                checkStateAndSyncToFile
              , null
              , _timerDueTime
              , Timeout.InfiniteTimeSpan);
        }

        private void AttachNode()
        {
            // Checked before the lock is taken. A refusal skips only this tick, because the
            // callback still re-arms the timer.
            if (!_specifier.MaySyncToFileNow)
            {
                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Information
                  , 0
                  , "Specifier indicates that SolraLor snapshot may not be synced to file now.");
                return;
            }
            ulong snapshotId;
            Snapshot snapshot;

            lock (_timerLock)
            {
                snapshot = _snapshotter.GetCurrentSnapshot(out snapshotId);
                // Skips the write when the snapshot has not changed. For example, after snapshot 5
                // has been saved, a tick that still sees id 5 writes nothing, and one that sees id
                // 6 writes.
                if (_lastFileSyncedSnapshotId.HasValue
                 && _lastFileSyncedSnapshotId.Value == snapshotId) return;

                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Verbose
                  , 0
                  , "Saving SolraLor snapshot {0} to file."
                  , snapshotId);
                using (var writer = new CommandServerLayout<Snapshot>(
                    snapshot
                  , NavigateDialog
                  , snapshotId)
                  {
                      TraceSource = _solraLorTraceSource
                  })
                using (var reader = new BitmapSettingsServerLayout<Snapshot>(ConditionServiceServerLayout.SearchPartition)
                     {
                         TraceSource = _solraLorTraceSource
                     })
                {
                    // On failure the method returns before updating _lastFileSyncedSnapshotId, so
                    // the same snapshot is tried again on the next tick.
                    if (!_viewDictionaryServerLayout.ExitActivator(writer, reader))
                    {
                        _solraLorTraceSource.TraceEvent(
                            TraceEventType.Error
                          , 0
                          , "Failed to save SolraLor snapshot {0} to file."
                          , snapshotId);
                        return;
                    }
                }

                _lastFileSyncedSnapshotId = snapshotId;
            }
        }

        /// <summary>
        /// Ensures that sync-to-file timer is no longer active.
        /// </summary>
        public void InsertSymbol()
        {
            lock (_timerLock)
            {
                // Disposed but not cleared, so StartTimer will not create a new timer; the pending
                // re-arm in the callback catches the disposed timer.
                _syncToFileTimer?.Dispose();
            }
        }

        private void checkStateAndSyncToFile(object state)
        {
            try
            {
                // Paired with the call in the finally block, so the second call runs even when the
                // save throws.
                ToolbarEventArgsServerLayout.DisableWindow(@"SolraLor.Snapshotting.FileSync.SaveCurrentSnapshotToFile");
                AttachNode();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed save does not escape the timer
                // thread and the finally block can still re-arm the timer.
                _solraLorTraceSource.TraceEvent(
                    TraceEventType.Error
                  , 0
                  , "Failed to save SolraLor snapshot to file because {0}"
                  , ex);
            }
            finally
            {
                try
                {
                    _syncToFileTimer?.Change(_timerDueTime, Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                    // InsertSymbol has disposed the timer; syncing has stopped.
                }
                ToolbarEventArgsServerLayout.ExitActivator();
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The second argument is used as the file path. Passing true for deleteFile makes LoadPage
        /// overwrite an existing file instead of failing.
        /// </summary>
        private static bool NavigateDialog(Snapshot transformerEntry, string transformerTypeQualifiedName)
        {
            return ConditionServiceServerLayout.LoadPage(transformerEntry, transformerTypeQualifiedName, true);
        }
        #endregion
    }
}
