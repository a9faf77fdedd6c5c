/*
 * Follows each DispatcherOperation from posting to completion or abort. OperationPosted creates an
 * ActivitySettings, keys it by operation in a concurrent map and notifies every QueueToken in
 * Filters. Priority changes update that monitor. Completion or abort removes it from the map and
 * notifies the processors again; completed operations slower than the threshold are also kept in
 * the laggy list. Reset clears the map, the processors' recorded traces and the laggy list, and
 * Dispose simply calls Reset.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace Diagnostics
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1001: TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal sealed class OptionsContext : IDisposable
	{
        public const uint DEFAULT_LAGGY_COMPLETION_TIME_THRESHOLD_MILLISECONDS = 20;

        /// <summary>
        /// Keyed by operation, so each operation has at most one live monitor.
        /// </summary>
        private readonly ConcurrentDictionary<DispatcherOperation, ActivitySettings> _monitors = new ConcurrentDictionary<DispatcherOperation, ActivitySettings>();
        private readonly DiskSettings _filters = new DiskSettings();
        /// <summary>
        /// Guarded by locking the list itself, since completion callbacks and readers may run on
        /// different threads.
        /// </summary>
        private readonly List<ActivitySettings> _laggyOperations = new List<ActivitySettings>();
        private uint _laggyThreshold;

        private static readonly SeverityTraceSource Trace = SeverityTraceSource.Build<OptionsContext>(true);

        public OptionsContext()
        {
            LaggyCompletionTimeThresholdMilliseconds = DEFAULT_LAGGY_COMPLETION_TIME_THRESHOLD_MILLISECONDS;
        }

        public uint LaggyCompletionTimeThresholdMilliseconds
        {
            get { return _laggyThreshold; }
            set { _laggyThreshold = value; }
        }

        public DiskSettings Filters { get { return _filters; } }

        public ActivitySettings[] LaggyOperations
        {
            get
            {
                lock (_laggyOperations)
                {
                    return _laggyOperations.ToArray();
                }
            }
        }

        public void Reset()
        {
            _monitors.Clear();
            foreach (var queueProcessor in _filters.Processors)
            {
                queueProcessor.Clear();
            }
            ClearLaggyOperations();
        }

        public ActivitySettings OperationPosted(DispatcherOperation operation)
        {
            var monitor = new ActivitySettings(operation);
            // For an operation that is already tracked, TryAdd keeps the existing monitor; the new
            // one is still returned and shown to the processors but is never tracked.
            _monitors.TryAdd(operation, monitor);

            foreach (QueueToken queueProcessor in _filters.Processors)
            {
                queueProcessor.OnOperationPosted(monitor);
            }
            return monitor;
        }

        // DISABLE_NONCRITICAL_WARNING
#pragma warning disable 1591
        public ActivitySettings OperationPriorityChanged(DispatcherOperation operation)
        {
            ActivitySettings monitor;
            // Returns null for operations that were never posted through this context or have
            // already finished.
            if (!_monitors.TryGetValue(operation, out monitor))
            {
                return null;
            }
            monitor.UpdatePriority();
            return monitor;
        }
#pragma warning restore 1591
        // ENABLE_NONCRITICAL_WARNING

        // DISABLE_NONCRITICAL_WARNING
#pragma warning disable 1591
        public ActivitySettings OperationCompleted(DispatcherOperation operation)
        {
            ActivitySettings monitor;
            // TryRemove makes finishing happen once per operation; a second Completed or Aborted
            // call for the same operation returns null.
            if (!_monitors.TryRemove(operation, out monitor))
            {
                return null;
            }

            // Checking the switch first avoids the reflective Name lookup when verbose tracing is
            // off.
            if (Trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    "{0} took {1} ms to complete",
                    monitor.Name,
                    monitor.CompletionMilliseconds
                    );
            }
            foreach (var queueProcessor in _filters.Processors)
            {
                queueProcessor.OnOperationFinished(monitor);
            }

            // The comparison is strict: with the default threshold of 20, 35 ms is recorded and 20
            // ms is not. A NO_TIME result of -1 never exceeds it.
            if (monitor.CompletionMilliseconds > LaggyCompletionTimeThresholdMilliseconds)
            {
                AddLaggyOperation(monitor);
            }
            return monitor;
        }
#pragma warning restore 1591
        // ENABLE_NONCRITICAL_WARNING

        // DISABLE_NONCRITICAL_WARNING
#pragma warning disable 1591
        public ActivitySettings OperationAborted(DispatcherOperation operation)
        {
            ActivitySettings monitor;
            // Aborted operations are passed to the processors but are never measured or added to
            // the laggy list.
            if (!_monitors.TryRemove(operation, out monitor))
            {
                return null;
            }

            foreach (var queueProcessor in _filters.Processors)
            {
                queueProcessor.OnOperationFinished(monitor);
            }
            return monitor;
        }
#pragma warning restore 1591
        // ENABLE_NONCRITICAL_WARNING

        /// <summary>
        /// Clears the laggy operations list.
        /// </summary>
        public void ClearLaggyOperations()
        {
            // Locks the same list object as AddLaggyOperation and LaggyOperations, so clearing
            // never overlaps an insertion or a snapshot.
            lock (_laggyOperations)
            {
                _laggyOperations.Clear();
            }
        }

        private void AddLaggyOperation(ActivitySettings monitor)
        {
            lock (_laggyOperations)
            {
                _laggyOperations.Add(monitor);
            }
        }

        ~OptionsContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer path does nothing; only an explicit Dispose resets state.
            if (!disposing) return;
            // Clears the processors' recorded traces but leaves the processors themselves
            // registered in Filters.
            Reset();
        }
    }
}
