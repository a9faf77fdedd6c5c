/*
 * Queues control-to-function assignments and runs them on one background thread per instance.
 * PrintEditor adds or replaces the pending entry for a control under a lock, then signals the
 * worker. The worker takes the whole pending dictionary at once and calls AssignById for each
 * entry outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups {
    /// <summary>
    /// Assigns controls to functions on a background thread.
    /// </summary>
    internal class MemoryResolver {
        /// <summary>
        /// Null while nothing is pending; keyed by control, so each control has at most one pending
        /// function.
        /// </summary>
        private Dictionary<NetworkControlId, PendingAssignment> pending;

        private readonly System.Threading.AutoResetEvent signal = new AutoResetEvent(false);
        private readonly object syncRoot = new Object();

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GroupContentAssigner");

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public MemoryResolver() {
            // Started in the constructor as a background thread, so it does not keep the process
            // alive.
            var vTh = new System.Threading.Thread(AssignLoop) {
                IsBackground = true,
                Name = "Grouping Make Assignment",
                Priority = System.Threading.ThreadPriority.Normal
            };
            ThreadManager.Add(vTh);
            vTh.Start();
        }

        /// <summary>
        /// Fügt einen Eintrag hinzu.
        /// In bestimmten time-frame wird mit dem Addressdevice verknüpft.
        /// </summary>
        /// <param name="controlId">Zugriffsgerät</param>
        /// <param name="functionId">Komponente</param>
        public void PrintEditor(NetworkControlId controlId, NetworkFunctionId functionId) {
            var vHandle = new PendingAssignment(controlId, functionId);
            lock (this.syncRoot) {
                // A second call for a control that is still pending replaces its function, so only
                // the latest one is assigned.
                if ((this.pending != null) && this.pending.ContainsKey(controlId)) {
                    this.pending[controlId] = vHandle;
                } else {
                    if (this.pending == null) {
                        this.pending = new Dictionary<NetworkControlId, PendingAssignment>();
                    }
                    this.pending.Add(controlId, vHandle);
                }
            }
            // Several Set calls before the worker wakes collapse into one wake. This is enough,
            // because the worker takes every pending entry at once.
            this.signal.Set();
        }

        private void AssignLoop() {
            ThreadManager.Add();
            // The shutdown flag is checked only before each wait; a worker blocked in WaitOne
            // leaves only after another signal.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown) {
                this.signal.WaitOne();
                Dictionary<NetworkControlId, PendingAssignment> vHandles;
                // Swapping the dictionary out under the lock lets PrintEditor keep queuing into a
                // fresh one during assignment.
                lock (this.syncRoot) {
                    vHandles = this.pending;
                    this.pending = null;
                }
                // Null when an earlier pass already took the entries that this signal was for.
                if (vHandles != null) {
                    foreach (var vHandle in vHandles) {
                        try {
                            var vControl = vHandle.Value.ControlId;
                            var vFunction = vHandle.Value.FunctionId;
                            Assigner.TheAssigner.AssignById(vControl, vControl.Location, vFunction, vFunction.Location);
                        } catch (Exception vEx) {
                            trace.TraceEvent(
                                System.Diagnostics.TraceEventType.Error, 0,
                                "Assignment failed with {0}", vEx
                            );
                        }
                    }
                }
            }
        }

        private class PendingAssignment {

            private readonly NetworkControlId controlId;
            private readonly NetworkFunctionId functionId;
            public PendingAssignment(NetworkControlId controlId, NetworkFunctionId functionId) {
                this.controlId = controlId;
                this.functionId = functionId;
            }

            public NetworkControlId ControlId {
                get { return this.controlId; }
            }

            public NetworkFunctionId FunctionId {
                get { return this.functionId; }
            }

        }

    }
}
