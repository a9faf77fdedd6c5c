using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace AssignerGroups
{
    /// <summary>Spawns a thread that makes the queued control to function assignments.
    /// </summary>
    /// <remarks>
    /// Only the latest request per control is kept.  The thread is pulsed on enqueue.
    /// </remarks>
    internal sealed class GroupContentAssigner : System.IDisposable
    {
        /// <summary>Small utility class to allow us to queue a closure (effectively), to be serviced by a thread.
        /// </summary>
        private class PendingAssignment
        {
            /// <summary>The control.
            /// </summary>
            private readonly NetworkControlId controlId;
            /// <summary>The function to assign to the control.
            /// </summary>
            private readonly NetworkFunctionId functionId;

            /// <summary>Constructor
            /// </summary>
            /// <param name="controlId">The control.
            /// </param>
            /// <param name="functionId">The function to assign.
            /// </param>
            public PendingAssignment(NetworkControlId controlId, NetworkFunctionId functionId)
            {
                // One queued request; replacing it in the dictionary is how an earlier request for
                // the same control is dropped.
                this.controlId = controlId;
                this.functionId = functionId;
            }

            /// <summary>Get the control id.
            /// </summary>
            /// <value>The control id.
            /// </value>
            public NetworkControlId ControlId
            {
                get
                {
                    return this.controlId;
                }
            }

            /// <summary>Get the function id.
            /// </summary>
            /// <value>The function id.
            /// </value>
            public NetworkFunctionId FunctionId
            {
                get
                {
                    return this.functionId;
                }
            }
        }

        /// <summary>Tracing switch.
        /// </summary>
        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource("GroupContentAssigner");

        /// <summary>The queued list.  MUST WAIT TO LOCK BEFORE ACCESSING (ENQUEUEING OR DEQUEUEING).
        /// </summary>
        /// <remarks>
        /// The list object is null while nothing is queued.
        /// </remarks>
        private Dictionary<NetworkControlId, PendingAssignment> pendingAssignments;
        /// <summary>The gate to hold the thread until at least one item is queued.
        /// </summary>
        private readonly AutoResetEvent assignmentsQueued = new AutoResetEvent(false);
        /// <summary>The object protecting the separation of inner and outer (waitforsignal) thread operations.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool disposed;
        private bool serverStopped;

        /// <summary>Constructor.  Spawns background activity thread.
        /// </summary>
        public GroupContentAssigner()
        {
            // spawn the service thread.
            var thread = new Thread(this.ProcessAssignments);
            // A background thread does not keep the process alive at exit, so a pending batch may
            // be abandoned.
            thread.IsBackground = true;
            thread.Name = "Grouping Make Assignment";
            thread.Priority = ThreadPriority.Normal;
            // Registered before start so the thread is tracked from the moment it can run.
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>Enqueue an assignment.
        /// </summary>
        /// <param name="controlId">The control to assign.
        /// </param>
        /// <param name="functionId">The function to assign to the control.
        /// </param>
        public void QueueAssignment(NetworkControlId controlId, NetworkFunctionId functionId)
        {
            var assignment = new PendingAssignment(controlId, functionId);
            // Producers and the service thread swap the dictionary under this lock; touching it
            // outside the lock races with the swap in the service loop.
            lock (this.syncRoot)
            {
                // A newer request for a control already waiting overwrites the older one, so only
                // the latest function per control is applied.
                if (this.pendingAssignments is object
                    && this.pendingAssignments.ContainsKey(controlId))
                {   // if the control is already queued, replace its assignment.  Otherwise, start a new one.
                    this.pendingAssignments[controlId] = assignment;
                }
                else
                {
                    // The dictionary is recreated lazily because the service thread nulls it each
                    // time it takes a batch.
                    if (this.pendingAssignments is null
                     )
                    {
                        this.pendingAssignments = new Dictionary<NetworkControlId, PendingAssignment>();
                    }

                    this.pendingAssignments.Add(controlId, assignment);
                }
            }
            // Signalled after releasing the lock. Several calls before the thread wakes collapse
            // into one wake-up, which is enough because the whole dictionary is taken at once.
            this.assignmentsQueued.Set();
        }

        /// <summary>The thread method to process requests.
        /// </summary>
        /// <remarks>
        /// This is intended to spend its time sleeping on the event while nothing is queued.
        /// </remarks>
        private void ProcessAssignments()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Blocks until at least one enqueue has signalled; the shutdown flag is checked
                // only after a wake-up.
                this.assignmentsQueued.WaitOne();

                Dictionary<NetworkControlId, PendingAssignment> queued;
                lock (this.syncRoot)
                {
                    if (this.disposed)
                    {
                        break;
                    }

                    // Take the whole batch and leave null behind, so assignments run without
                    // holding the lock and new requests start a fresh dictionary.
                    queued = this.pendingAssignments;
                    this.pendingAssignments = null;
                }

                // Can be null if the event was set after a previous wake-up already drained the
                // requests it announced.
                if (queued is object
                    )
                {
                    foreach (var pending in queued)
                    {
                        try
                        {
                            NetworkControlId controlId = pending.Value.ControlId;
                            NetworkFunctionId functionId = pending.Value.FunctionId;
                            // The ids are cast to the assigner's id types and passed with their
                            // locations. Each entry is applied on its own, so one failure does not
                            // stop the rest.
                            Assigner.TheAssigner.AssignById((ControlId)controlId, controlId.Location
                                , (FunctionId)functionId, functionId.Location
                                );
                        }
                        catch(System.Exception x)
                        {
                            GroupContentAssigner.trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Assignment failed with {0}", x);
                            // When unhandled exceptions terminate the process, rethrowing ends
                            // this thread and the remaining entries of the batch are lost.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess
                             )
                                throw;
                        }
                    }
                }
            }

            lock (this.syncRoot)
            {
                this.serverStopped = true;
                if (this.disposed)
                {
                    this.assignmentsQueued.Dispose();
                }
            }
        }

        /// <summary> Dispose the wake-up event.
        /// </summary>
        public void Dispose()
        {
            // The service thread is told to stop; it releases the event itself once it has left
            // its loop, unless it has already stopped.
            lock (this.syncRoot)
            {
                this.disposed = true;
                if (this.serverStopped)
                {
                    this.assignmentsQueued.Dispose();
                }
                else
                {
                    this.assignmentsQueued.Set();
                }
            }
        }
    }
}
