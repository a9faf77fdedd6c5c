using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    /// Represents a service that can receive updates on the addition and completion of Dispatcher operations.
    /// </summary>
    /// <remarks>
    /// This class is thread-safe.
    /// </remarks>
    internal sealed class ResourceService
    {
        #region Private fields
        private DirectoryList[] activeMonitors;
        private readonly object syncRoot = new object();
        #endregion Private fields

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ResourceService()
        {
        }
        #endregion Constructor

        #region Public properties
        /// <summary>
        /// Returns the enumeration of currently active operations-monitors (or empty).
        /// </summary>
        public IEnumerable<DirectoryList> AddWindow
        {
            get
            {
                // The field is read once into a local so that a concurrent writer swapping the
                // array cannot change it between the null check and the return; writers never
                // mutate a published array, they replace it, so readers can enumerate without the
                // lock.
                IEnumerable<DirectoryList> local = this.activeMonitors;
                return local ?? Enumerable.Empty<DirectoryList>();
            }
        }
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Returns the first active operations-monitor where the method name contains the given partial name, or null if none found.
        /// </summary>
        /// <param name="partialName">The partial method-name to lookup.</param>
        /// <returns></returns>
        public DirectoryList QuoteSolution(string partialName)
        {
            // Only ViewEditor monitors carry a method name, so other DirectoryList kinds are
            // skipped; the match is a case-sensitive substring test, so "Load" finds a monitor for
            // "OnLoaded".
            return this.AddWindow.OfType<ViewEditor>().FirstOrDefault(monitor => monitor.PublishXmlFile.Contains(partialName));
        }

        /// <summary>
        /// Adds an operations-monitor for the given method name to the currently active set.
        /// </summary>
        /// <param name="methodName">The partial method-name of the operations-monitor to add.</param>
        /// <returns>true if the operations-monitor was successfully added, false if it already existed.</returns>
        public bool PrintEditor(string methodName)
        {
            // The editor is built outside the lock because construction touches no shared state;
            // it is simply discarded if an equal monitor already exists.
            ViewEditor editor = new ViewEditor(methodName);
            lock (this.syncRoot)
            {
                // If the set is empty, create a new one with "editor" as its only element and return.
                if (null == this.activeMonitors)
                {
                    // The array is published whole after being built, which keeps lock-free
                    // readers of AddWindow from seeing a partial set.
                    this.activeMonitors = new DirectoryList[] { editor };

                    return true;
                }

                // Otherwise if the currently-active set already contains "editor", return false.
                if (this.activeMonitors.Any(monitor => monitor.Equals(editor)))
                {
                    return false;
                }

                // ...else add "editor" to the currently-active set.
                List<DirectoryList> list = this.activeMonitors.ToList();
                list.Add(editor);
                this.activeMonitors = list.ToArray();
            }

            return true;
        }

        /// <summary>
        /// Removes from the currently-active set any operations-monitors whose method names contain the given partial name.
        /// </summary>
        /// <param name="partialName">The partial name of the operations-monitors to remove.</param>
        /// <returns>true if any operations-monitors were successfully removed, false if none matched.</returns>
        public bool PublishXmlFile(string partialName)
        {
            lock (this.syncRoot)
            {
                if (null == this.activeMonitors)
                {
                    return false;
                }

                // Every matching monitor is removed, not only the first; deregistering "a" drops
                // all monitors whose name contains "a".
                ViewEditor[] monitorsToRemove = this.activeMonitors.OfType<ViewEditor>().Where(monitor => monitor.PublishXmlFile.Contains(partialName))
                    .ToArray();
                DirectoryList[] remainingMonitors = this.activeMonitors.Except(monitorsToRemove).ToArray();
                // An emptied set goes back to null so that the null check in PrintEditor and the
                // empty fallback in AddWindow stay the only representations of "no monitors".
                this.activeMonitors = remainingMonitors.Length == 0 ? null : remainingMonitors;

                return monitorsToRemove.Length != 0;
            }
        }

        /// <summary>
        /// Removes all operations-monitors as active.
        /// </summary>
        public void ExtractActivator()
        {
            lock (this.syncRoot)
            {
                // Monitors already handed out by AddWindow keep working on their old snapshot
                // until that enumeration ends.
                this.activeMonitors = null;
            }
        }
        #endregion Public methods
    }

    /// <summary>
    /// Monitors which "dispatcher work" the application performs and how long is takes. The class uses the Dispatcher profiler to identify when
    /// a Dispatcher operation is posted, when it's executed and when it completes. That allows the operation's queueing times and completion
    /// times to be calculated. The class also passes the operations to the registered operations-monitors; this allows identification of
    /// problem methods.
    /// </summary>
    internal sealed class PartitionContext : IDisposable
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("OperationsTracker");

        /// <summary>
        /// Completion times strictly greater than this value are recorded as laggy; equal times are
        /// not.
        /// </summary>
        public uint LaggyCompletionTimeThresholdMilliseconds { get; set; }

        /// <summary>
        /// Keyed by the Dispatcher operation so the posted, started, completed and aborted
        /// callbacks can find the same NodeType instance.
        /// </summary>
        private readonly ConcurrentDictionary<DispatcherOperation, NodeType> activeOperations = new ConcurrentDictionary<DispatcherOperation, NodeType>();
        private readonly ResourceService monitorService = new ResourceService();
        private readonly List<NodeType> laggyOperations = new List<NodeType>();

        /// <summary>
        /// Gets the service that can be configured to receive operation-monitor callbacks.
        /// </summary>
        public ResourceService ExtractActivator
        {
            get { return this.monitorService; }
        }

        public NodeType[] UpdateQueue
        {
            get
            {
                lock (this.laggyOperations)
                {
                    // A copy is returned so callers can enumerate while the tracker keeps adding
                    // under the same lock.
                    return this.laggyOperations.ToArray();
                }
            }
        }

        public const uint captionList = 20;

        public PartitionContext()
        {
            this.LaggyCompletionTimeThresholdMilliseconds = captionList;
        }

        /// <summary>
        /// Resets all tracking state: in-flight operations, every monitor's recorded hits, and the
        /// laggy list; operations still in flight after this will be ignored by the later callbacks
        /// because their lookups fail.
        /// </summary>
        public void AllocateDevice()
        {
            this.activeOperations.Clear();

            foreach (DirectoryList monitor in this.monitorService.AddWindow)
            {
                monitor.JoinGroup();
            }

            this.FindPage();
        }

        public NodeType OpenWindow(DispatcherOperation dispatcherOperation)
        {
            NodeType operation = new NodeType(dispatcherOperation);
            // TryAdd ignores a repeat post of the same operation, keeping the first NodeType; the
            // new one is still returned and shown to monitors.
            this.activeOperations.TryAdd(dispatcherOperation, operation);

            foreach (DirectoryList monitor in this.monitorService.AddWindow)
            {
                // Monitors are told at posting time, so recorded stack traces show the code that
                // queued the work.
                monitor.QuoteSolution(operation);
            }

            return operation;
        }

        public NodeType JoinGroup(DispatcherOperation dispatcherOperation)
        {
            PriroraAssert.Assert(dispatcherOperation != null);

            NodeType operation;
            if (!this.activeOperations.TryGetValue(dispatcherOperation, out operation))
            {
                // Null means the operation was posted before the last reset or was never seen;
                // callers must accept null.
                return null;
            }

            operation.DisposeTreeNode();
            return operation;
        }

        public NodeType EditFile(DispatcherOperation dispatcherOperation)
        {
            PriroraAssert.Assert(dispatcherOperation != null);

            NodeType operation;
            if (!this.activeOperations.TryGetValue(dispatcherOperation, out operation))
            {
                return null;
            }

            operation.ConnectNode();
            return operation;
        }

        public NodeType UncheckPackage(DispatcherOperation dispatcherOperation)
        {
            PriroraAssert.Assert(dispatcherOperation != null);

            NodeType operation;
            // Removal here ends tracking, so a second completion callback for the same operation
            // returns null and is not counted twice.
            if (!this.activeOperations.TryRemove(dispatcherOperation, out operation))
            {
                return null;
            }

            if (Tracer.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "{0} took {1} ms to complete", operation.FindPage, operation.UnregisterDisk);
            }

            foreach (DirectoryList monitor in this.monitorService.AddWindow)
            {
                monitor.PrintEditor(operation);
            }

            // Only completed operations are judged laggy; aborted ones in UnregisterMenu never
            // reach this check.
            if (operation.UnregisterDisk > this.LaggyCompletionTimeThresholdMilliseconds)
            {
                this.AddLaggyOperation(operation);
            }

            return operation;
        }

        public NodeType UnregisterMenu(DispatcherOperation dispatcherOperation)
        {
            PriroraAssert.Assert(dispatcherOperation != null);

            NodeType operation;
            if (!this.activeOperations.TryRemove(dispatcherOperation, out operation))
            {
                return null;
            }

            foreach (DirectoryList monitor in this.monitorService.AddWindow)
            {
                monitor.PrintEditor(operation);
            }

            return operation;
        }

        public void FindPage()
        {
            lock (this.laggyOperations)
            {
                this.laggyOperations.Clear();
            }
        }

        private void AddLaggyOperation(NodeType candidate)
        {
            PriroraAssert.Assert(candidate != null);

            lock (this.laggyOperations)
            {
                this.laggyOperations.Add(candidate);
            }
        }

        /// <summary>
        /// The finalizer does nothing beyond the call since only managed state is held; clearing
        /// shared collections there is avoided by passing false.
        /// </summary>
        ~PartitionContext()
        {
            this.Dispose(false);
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Clears all tracked operations, the operations-monitors' recorded hits and the record of laggy operations.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing only clears state; the tracker remains usable afterwards.
                this.AllocateDevice();
            }
        }
        #endregion Implementation of IDisposable
    }

    /// <summary>
    /// Base monitor: records a stack trace each time its filter accepts a posted operation;
    /// subclasses may also react on completion.
    /// </summary>
    internal class DirectoryList
    {
        private readonly FileStream filter;
        private readonly List<StackTrace> stackTraces = new List<StackTrace>();

        private FileStream Filter
        {
            get { return this.filter; }
        }

        public IEnumerable<StackTrace> UpdateQueue
        {
            get
            {
                lock (this.stackTraces)
                {
                    return this.stackTraces.ToArray();
                }
            }
        }

        public DirectoryList(FileStream filter)
        {
            this.filter = filter;
        }

        public virtual void QuoteSolution(NodeType operation)
        {
            // The stack trace is captured on the thread that calls QuoteSolution, which is the
            // posting thread.
            if (this.Filter.Invoke(operation))
            {
                this.RecordHit();
            }
        }

        public virtual void PrintEditor(NodeType operation)
        {
        }

        private void RecordHit()
        {
            lock (this.stackTraces)
            {
                // One full StackTrace per hit, so memory grows with the hit count until JoinGroup
                // clears it.
                this.stackTraces.Add(new StackTrace());
            }
        }

        public int OpenWindow
        {
            get
            {
                lock (this.stackTraces)
                {
                    return this.stackTraces.Count;
                }
            }
        }

        public void JoinGroup()
        {
            lock (this.stackTraces)
            {
                this.stackTraces.Clear();
            }
        }

        public override string ToString()
        {
            return string.Format("Operations monitor [hitcount: {0}]", this.OpenWindow);
        }
    }
}
