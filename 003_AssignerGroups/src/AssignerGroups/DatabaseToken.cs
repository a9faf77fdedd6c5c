/*
 * Queues control-to-function assignments and applies them one by one on a dedicated background
 * thread through Assigner.TheAssigner.AssignById. DisableConnection stores each request in a
 * dictionary keyed by control id under syncRoot, then signals an AutoResetEvent. The worker wakes,
 * takes the whole dictionary under the lock, and applies the entries outside it. If a control is
 * requested again before the worker takes the batch, the newer request replaces the older one, so
 * only the latest is applied. Dispose and the worker's exit share the disposed and workerStopped
 * flags, so whichever finishes second disposes the event.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AssignerGroups {
    /// <summary>
    /// This class will offload all assignments to its own thread.
    /// </summary>
    internal sealed class DatabaseToken : IDisposable {
        private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource("GroupContentAssigner");
        private readonly object syncRoot = new object();
        /// <summary>
        /// Auto-reset, so several Set calls made before the worker wakes produce a single wake-up;
        /// nothing is lost because the worker takes every pending entry at once.
        /// </summary>
        private readonly AutoResetEvent assignmentsQueued = new AutoResetEvent(false);
        private bool disposed;
        private bool workerStopped;
        /// <summary>
        /// Null while nothing is queued; the worker sets it back to null after taking a batch, and
        /// the next request creates a fresh dictionary.
        /// </summary>
        private Dictionary<NetworkControlId, PendingAssignment> pendingAssignments;
        /// <summary>
        /// Constructor
        /// </summary>
        public DatabaseToken() {
            // The thread is a background thread, so it does not keep the process alive at
            // shutdown.
            Thread thread = new Thread(() => {
                ThreadManager.Add((string)null);
                while (LifetimeManagement.ApplicationHasBegunShuttingDown == false) {
                    assignmentsQueued.WaitOne();
                    Dictionary<NetworkControlId, PendingAssignment> assignmentArray;
                    // The batch is swapped out under the lock, but AssignById runs after the lock
                    // is released, so callers of DisableConnection are not blocked during
                    // assignment.
                    lock (syncRoot) {
                        if (disposed)
                            break;
                        assignmentArray = pendingAssignments;
                        pendingAssignments = null;
                    }
                    // Can be null when the wake-up came from Dispose, or from a Set whose entries
                    // were already taken in an earlier pass.
                    if (assignmentArray != null) {
                        foreach (KeyValuePair<NetworkControlId, PendingAssignment> pair in assignmentArray) {
                            try {
                                NetworkControlId controlId = pair.Value.ControlId;
                                NetworkFunctionId functionId = pair.Value.FunctionId;
                                Assigner.TheAssigner.AssignById(controlId, controlId.Location, functionId, functionId.Location);
                            }
                            catch (Exception x) {
                                // A failed assignment is logged and the loop goes on with the next
                                // entry, unless the process is configured to let unhandled
                                // exceptions terminate it.
                                severityTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Assignment failed with {0}", x);
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                    throw;
                            }
                        }
                    }
                }
                // Reached after Dispose or once application shutdown has begun.
                lock (syncRoot) {
                    workerStopped = true;
                    // If Dispose has not run yet, it will see workerStopped and dispose the event
                    // itself.
                    if (disposed)
                        assignmentsQueued.Dispose();
                }
            }) { IsBackground = true, Name = "Grouping Make Assignment", Priority = ThreadPriority.Normal };
            ThreadManager.Add(thread);
            thread.Start();
        }
        /// <summary>
        /// Apply assignment between <paramref name="controlId"/> and <paramref name="functionId"/>.
        /// </summary>
        public void DisableConnection(NetworkControlId controlId, NetworkFunctionId functionId) {
            PendingAssignment asm = new PendingAssignment(controlId, functionId);
            lock (syncRoot) {
                // Replacing an existing entry keeps one pending assignment per control, and the
                // last request wins.
                if (pendingAssignments != null && pendingAssignments.ContainsKey(controlId)) {
                    pendingAssignments[controlId] = asm;
                }
                else {
                    if (pendingAssignments == null) {
                        pendingAssignments = new Dictionary<NetworkControlId, PendingAssignment>();
                    }
                    pendingAssignments.Add(controlId, asm);
                }
            }
            // Set is called outside the lock; a Set made after the worker took the batch causes an
            // extra pass that finds null.
            assignmentsQueued.Set();
        }
        /// <summary>
        /// Dispose it by releasing resources.
        /// </summary>
        public void Dispose() {
            // The worker thread is told to stop; it releases the event itself once it has left
            // its loop, unless it has already stopped.
            lock (syncRoot) {
                disposed = true;
                if (workerStopped)
                    assignmentsQueued.Dispose();
                else
                    assignmentsQueued.Set();
            }
        }
        /// <summary>
        /// A pending assignment between a control and a function.
        /// </summary>
        private class PendingAssignment {
            private readonly NetworkControlId controlId;
            private readonly NetworkFunctionId functionId;
            /// <summary>
            /// Create an instance of type <see cref="PendingAssignment"/>
            /// </summary>
            public PendingAssignment(NetworkControlId controlId, NetworkFunctionId functionId) {
                this.controlId = controlId;
                this.functionId = functionId;
            }
            public NetworkControlId ControlId { get => controlId; }
            public NetworkFunctionId FunctionId { get => functionId; }
        }
    }
}
