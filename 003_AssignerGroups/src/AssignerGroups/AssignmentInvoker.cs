/*
 * Runs assignment requests on one background thread, so callers of QueueAssignment return without
 * waiting for Assigner.TheAssigner.AssignById. Requests are kept in a dictionary keyed by the
 * control's HashU64, so a newer request for the same control replaces an older one that has not
 * run yet. The queueing side and the worker share that dictionary under syncLock and talk through
 * an auto-reset signal. The worker takes the whole table at once and leaves null in its place, and
 * the next queue call creates a fresh dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    /// <summary>
    /// Helper class to invoke Assigner on a worker thread
    /// </summary>
    class AssignmentInvoker
    {
        /// <summary>
        /// Auto-reset means several Set calls before the worker waits wake it only once, which is
        /// enough because each wakeup drains every pending entry.
        /// </summary>
        readonly AutoResetEvent signal = new AutoResetEvent( false );
        readonly object syncLock = new object();
        /// <summary>
        /// Null whenever nothing is pending; QueueAssignment creates it when needed.
        /// </summary>
        Dictionary<UInt64, PendingAssignment> pendingAssignments;

        class PendingAssignment
        {
            readonly NetworkControlId control;
            readonly NetworkFunctionId function;

            public PendingAssignment( NetworkControlId control, NetworkFunctionId function )
            {
                this.control = control;
                this.function = function;
            }

            public NetworkControlId Control
            {
                get { return control; }
            }
            public NetworkFunctionId Function
            {
                get { return function; }
            }
        }

        public AssignmentInvoker()
        {
            // As a background thread it does not keep the process alive, and its loop never exits.
            Thread worker = new Thread( ProcessAssignments )
            {
                IsBackground = true,
                Name = "Grouping Make Assignment",
                Priority = ThreadPriority.Normal
            };

            ThreadManager.Add( worker );

            worker.Start();
        }

        static readonly SeverityTraceSource trace
            = new SeverityTraceSource( "GroupContentAssigner", true );

        public void QueueAssignment( NetworkControlId controlId, NetworkFunctionId functionId )
        {
            PendingAssignment path = new PendingAssignment( controlId, functionId );

            lock( syncLock )
            {
                // The last request wins for each control: queueing control C with F1 and then F2
                // before the worker runs leaves only F2, so C gets one AssignById call.
                if( null != pendingAssignments && pendingAssignments.ContainsKey( controlId.HashU64 ) )
                {
                    pendingAssignments[ controlId.HashU64 ] = path;
                }
                else
                {
                    if( null == pendingAssignments )
                    {
                        pendingAssignments = new Dictionary<ulong, PendingAssignment>();
                    }

                    pendingAssignments.Add( controlId.HashU64, path );
                }
            }

            // Set is called after leaving the lock, so the woken worker can take the lock at once.
            this.signal.Set();
        }

        private void ProcessAssignments()
        {
            ThreadManager.Add();

            while( true )
            {
                signal.WaitOne();

                Dictionary<UInt64, PendingAssignment> processTable;

                lock( syncLock )
                {
                    // The table is swapped out under the lock and processed outside it, so
                    // QueueAssignment can keep adding entries while slow assignments run.
                    processTable = pendingAssignments;

                    pendingAssignments = null;
                }

                // This can be null when a Set arrives after the previous swap already took the
                // entries it announced.
                if( null != processTable )
                {
                    foreach( var valueEntry in processTable )
                    {
                        try
                        {
                            NetworkControlId controlId = valueEntry.Value.Control;
                            NetworkFunctionId functionId = valueEntry.Value.Function;

                            Assigner.TheAssigner.AssignById( controlId, controlId.Location, functionId, functionId.Location );
                        }
                        catch( Exception e )
                        {
                            // The failure is only traced, and the remaining entries and later
                            // batches still run.
                            trace.TraceEvent( TraceEventType.Error, 0, "Assignment failed with {0}", e.ToString() );
                        }
                    }
                }
            }
        }
    }
}
