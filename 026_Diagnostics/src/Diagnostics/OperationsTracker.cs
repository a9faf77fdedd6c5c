using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    /// Tracks the Dispatcher's operations.
    /// </summary>
    internal sealed class OperationsTracker : IDisposable
    {
        #region Public constants

        /// <summary>
        /// Operations are considered "laggy" if they take longer than this
        /// (default) number of milliseconds to complete.
        /// </summary>
        public const uint LaggyOperationLengthThresholdMilliseconds = 20;

        #endregion

        #region Public constructors

        public OperationsTracker()
        {
            // The threshold can be changed later; only operations taking longer than it are kept,
            // not equal ones.
            LaggyCompletionTimeThresholdMilliseconds = LaggyOperationLengthThresholdMilliseconds;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Operations taking longer than this number of milliseconds to
        /// complete are kept as laggy operations.
        /// </summary>
        public uint LaggyCompletionTimeThresholdMilliseconds { get; set; }

        /// <summary>
        /// Gets the tracker of call stacks of registered methods.
        /// </summary>
        public CallStackTracker CallStackTracker
        {
            get { return _callStackTracker; }
        }

        /// <summary>
        /// Gets a snapshot of the laggy completed operations.
        /// </summary>
        public DispatcherOperationInfo[] LaggyOperations
        {
            get
            {
                lock (_laggyCompletedOperations)
                {
                    return _laggyCompletedOperations.ToArray();
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Resets operation data: clears the outstanding operations, the
        /// call stacks of all trackers and the laggy operations.
        /// </summary>
        public void Reset()
        {
            // Operations still in flight are forgotten, so their later completion or abort events
            // find nothing and return null.
            _outstandingOperations.Clear();

            // reset call lists
            foreach (var tracker in _callStackTracker.Trackers)
            {
                tracker.Clear();
            }
            
            // reset lagging operations
            this.ClearLaggyOperations();
        }

        /// <summary>
        /// To be called when a Dispatcher operation posts.
        /// </summary>
        /// <param name="operation">Dispatcher operation that just posted.</param>
        public DispatcherOperationInfo OnOperationPosted(DispatcherOperation operation)
        {
            var opInfo = new DispatcherOperationInfo(operation);

            // TryAdd ignores an operation already present, so a repeated post keeps the first
            // record.
            _outstandingOperations.TryAdd(operation, opInfo);

            // Trackers see the post while still inside the posting call, so any call stack
            // recorded is that of the poster.
            foreach (var tracker in _callStackTracker.Trackers)
            {
                tracker.OnOperationPosted(opInfo);
            }

            return opInfo;
        }

        /// <summary>
        /// To be called when a Dispatcher operation changes priority.
        /// </summary>
        /// <param name="operation">Dispatcher operation whose priority just
        /// changed.</param>
        public DispatcherOperationInfo OnOperationPriorityChanged(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            if (!_outstandingOperations.TryGetValue(operation, out DispatcherOperationInfo operationInfo))
            {
                return null;
            }

            operationInfo.OnPriorityChanged();
            return operationInfo;
        }

        /// <summary>
        /// To be called when a Dispatcher operation begins execution.
        /// </summary>
        /// <param name="operation">Dispatcher operation that just started.</param>
        public DispatcherOperationInfo OnOperationStarted(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);
            if (!_outstandingOperations.TryGetValue(operation, out DispatcherOperationInfo operationInfo))
            {
                return null;
            }

            operationInfo.OnStarted();
            return operationInfo;
        }

        /// <summary>
        /// To be called when a Dispatcher operation completes.
        /// </summary>
        /// <param name="operation">Dispatcher operation that just completed.</param>
        public DispatcherOperationInfo OnOperationCompleted(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);

            // TryRemove makes sure each operation is ended at most once, whether it completes or
            // is aborted.
            if (!_outstandingOperations.TryRemove(operation, out DispatcherOperationInfo operationInfo))
            {
                return null;
            }

            if (Log.Switch.ShouldTrace(
                System.Diagnostics.TraceEventType.Verbose))
            {
                Log.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    "{0} took {1} ms to complete",
                    operationInfo.Name,
                    operationInfo.ProcessingMilliseconds);
            }

            // Tell our trackers about this completed operation.
            foreach (var tracker in _callStackTracker.Trackers)
            {
                tracker.OnOperationEnded(operationInfo);
            }

            // Save if laggy
            if (operationInfo.ProcessingMilliseconds > LaggyCompletionTimeThresholdMilliseconds)
            {
                AddLaggyOperation(operationInfo);
            }

            return operationInfo;
        }

        /// <summary>
        /// To be called when a Dispatcher operation is aborted.
        /// </summary>
        /// <param name="operation">Dispatcher operation that just aborted.</param>
        public DispatcherOperationInfo OnOperationAborted(DispatcherOperation operation)
        {
            PriroraAssert.Assert(operation != null);

            // Aborted operations are never counted as laggy, since they never ran to completion.
            if (!_outstandingOperations.TryRemove(operation, out DispatcherOperationInfo operationInfo))
            {
                return null;
            }

            // Tell our trackers about this aborted operation.
            foreach (var tracker in _callStackTracker.Trackers)
            {
                tracker.OnOperationEnded(operationInfo);
            }

            return operationInfo;
        }

        /// <summary>
        /// Clears laggy operations.
        /// </summary>
        public void ClearLaggyOperations()
        {
            lock (_laggyCompletedOperations)
            {
                _laggyCompletedOperations.Clear();
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Tracks a new laggy Dispatcher operation.
        /// </summary>
        /// <param name="operationInfo">Laggy operation.</param>
        private void AddLaggyOperation(DispatcherOperationInfo operationInfo)
        {
            PriroraAssert.Assert(operationInfo != null);

            lock (_laggyCompletedOperations)
            {
                _laggyCompletedOperations.Add(operationInfo);
            }
        }

        #endregion


        #region IDisposable support

        /// <summary>
        /// Frees any memory being used.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Frees any memory being used.  
        /// </summary>
        /// <param name="disposing">Are managed resources to be disposed of?</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Reset();
            }
        }
        #endregion


        #region Private data

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("OperationsTracker");

        /// <summary>
        /// A concurrent dictionary, since hook callbacks and Reset may run on different threads.
        /// </summary>
        private readonly ConcurrentDictionary<DispatcherOperation, DispatcherOperationInfo> _outstandingOperations =
            new ConcurrentDictionary<DispatcherOperation, DispatcherOperationInfo>();

        private readonly CallStackTracker _callStackTracker = new CallStackTracker();

        /// <summary>
        /// This list is guarded by locking on itself; every access must take that lock.
        /// </summary>
        private readonly List<DispatcherOperationInfo> _laggyCompletedOperations = new List<DispatcherOperationInfo>();

        #endregion
    }
}
