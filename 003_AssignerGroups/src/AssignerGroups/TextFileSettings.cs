/*
 * Coalesces control-to-function assignment requests and runs them on a background thread that the
 * constructor starts. GenerateSolution stores each request under its control ID in a dictionary
 * shared under workLock, then signals the worker. The worker swaps the whole dictionary out for
 * null under the lock and performs the assignments outside it, so callers never wait for
 * assignment work. A request for a control overwrites any earlier pending one, so each batch
 * assigns only the latest function per control.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AssignerGroups {
    internal sealed class TextFileSettings : IDisposable {

        public TextFileSettings() {
            // IsBackground keeps this thread from holding the process open, and ThreadManager
            // registers it before Start.
            Thread thread = new Thread(this.JoinComponent) { IsBackground = true, Name = "Grouping Make Assignment", Priority = ThreadPriority.Normal };
            ThreadManager.Add(thread);
            thread.Start();
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("GroupContentAssigner");

        private readonly AutoResetEvent workSignal = new AutoResetEvent(false);
        private readonly object workLock = new object();
        /// <summary>
        /// Null while nothing is pending; GenerateSolution creates it lazily and the worker takes
        /// it over whole.
        /// </summary>
        private Dictionary<NetworkControlId, FunctionCollection> pendingAssignments;

        /// <summary>
        ///     Requests assignment for the given <paramref name="control">control</paramref> and the
        ///     given <paramref name="function">function</paramref> on the assignment thread.
        /// </summary>
        /// <param name="control">
        ///     The ID of the control the assignment is for.
        /// </param>
        /// <param name="function">
        ///     The ID of the function the assignment is for.
        /// </param>
        /// <exception cref="ObjectDisposedException">if this method has been tried after disposal.</exception>
        public void GenerateSolution(NetworkControlId control, NetworkFunctionId function) {

            FunctionCollection request = new FunctionCollection(control, function);

            lock (workLock) {
                if (this.pendingAssignments != null && this.pendingAssignments.ContainsKey(control)) {
                    // Replace assignment (only last one requested)
                    this.pendingAssignments[control] = request;
                } else {
                    // Add assignment
                    this.pendingAssignments = this.pendingAssignments ?? new Dictionary<NetworkControlId, FunctionCollection>();
                    this.pendingAssignments.Add(control, request);
                }
            }

            // This is set after the lock is released. Several Sets before the worker wakes release
            // it only once, which loses nothing because the worker takes the whole batch.
            this.workSignal.Set();
        }

        private void JoinComponent() {
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown) {

                workSignal.WaitOne();
                Dictionary<NetworkControlId, FunctionCollection> work;

                lock (workLock) {
                    work = pendingAssignments;
                    pendingAssignments = null;   // only want to do each specialized assignment needed once!
                }

                // Work can be null when a Set comes after the worker already took the batch
                // holding that request.
                if (work != null) {
                    foreach (KeyValuePair<NetworkControlId, FunctionCollection> pair in work) {
                        try {
                            NetworkControlId control = pair.Value.ControlId;
                            NetworkFunctionId function = pair.Value.FunctionId;

                            Assigner.TheAssigner.AssignById(control, control.Location, function, function.Location);

                        } catch (Exception e) {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Assignment failed with {0}", e);
                            // A failed assignment is logged and the remaining pairs still run,
                            // unless the process is set to terminate on unhandled exceptions; in
                            // that case the rethrow ends this thread.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess) {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        public void Dispose() {
            this.workSignal?.Dispose();
        }

        /// <summary>
        /// Immutable pair of control and function IDs, stored as a dictionary value.
        /// </summary>
        private class FunctionCollection {
            public FunctionCollection(NetworkControlId control, NetworkFunctionId function) {
                ControlId = control;
                FunctionId = function;
            }

            public NetworkControlId ControlId { get; }
            public NetworkFunctionId FunctionId { get; }
        }
    }
}
