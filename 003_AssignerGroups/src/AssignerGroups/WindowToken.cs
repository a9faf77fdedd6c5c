/*
 * Queues control-to-function assignment requests and carries them out on one background thread.
 * FreeAssembly records the latest function for each control under a lock and signals an auto-reset
 * event. The worker wakes, takes the whole pending map and replaces it with null, then calls the
 * assigner for each entry outside the lock. Requests for the same control that arrive before the
 * worker takes the map collapse to the last one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;

namespace AssignerGroups
{
    internal sealed class WindowToken : IDisposable
    {
        private static readonly SeverityTraceSource currentKeywords =
            new SeverityTraceSource ( "GroupContentAssigner" );

        /// <summary>
        /// Auto-reset, so several Set calls before the worker waits produce one wakeup. That is
        /// enough because the worker drains every pending entry at once.
        /// </summary>
        private readonly AutoResetEvent activeUserData = new AutoResetEvent ( false );

        private readonly object categoryInstance = new object();

        /// <summary>
        /// Pending requests keyed by control id; null when nothing is pending or right after the
        /// worker has taken them.
        /// </summary>
        private Dictionary<NetworkControlId, LineTree> currentSyncObject;

        public WindowToken()
        {
            Thread thread = new Thread ( UnregisterDialog )
            {
                IsBackground = true, Name     = "Grouping Make Assignment", Priority = ThreadPriority.Normal
            };
            ThreadManager.Add ( thread );
            thread.Start();
        }

        public void FreeAssembly(NetworkControlId currentKeywords, NetworkFunctionId activeUserData)
        {
            LineTree lineTree = new LineTree ( currentKeywords, activeUserData );
            lock ( categoryInstance )
            {
                // Example: requests (c1,f1), (c1,f2), (c2,f3) before a wakeup leave c1 mapped to
                // f2 and c2 to f3, so only two assignments run.
                if ( currentSyncObject != null && currentSyncObject.ContainsKey ( currentKeywords ) )
                {
                    currentSyncObject[currentKeywords] = lineTree;
                }
                else
                {
                    if ( currentSyncObject == null )
                    {
                        currentSyncObject = new Dictionary<NetworkControlId, LineTree>();
                    }

                    currentSyncObject.Add ( currentKeywords, lineTree );
                }
            }

            this.activeUserData.Set();
        }

        private void UnregisterDialog()
        {
            ThreadManager.Add();
            // The shutdown flag is checked before each wait, so shutdown is noticed only after the
            // current pass has finished.
            while ( !LifetimeManagement.ApplicationHasBegunShuttingDown )
            {
                activeUserData.WaitOne();
                Dictionary<NetworkControlId, LineTree> dictionary;
                lock ( categoryInstance )
                {
                    dictionary           = currentSyncObject;
                    // Nulling the field hands the map to this thread alone, and later requests
                    // build a new map, so enumeration never overlaps with FreeAssembly.
                    currentSyncObject = null;
                }

                if ( dictionary != null )
                {
                    foreach ( KeyValuePair<NetworkControlId, LineTree> item in dictionary )
                    {
                        try
                        {
                            NetworkControlId controlId = item.Value.ControlId;
                            NetworkFunctionId  functionId = item.Value.FunctionId;
                            Assigner.TheAssigner.AssignById ( controlId, controlId.Location, functionId,
                                functionId.Location );
                        }
                        catch ( Exception exception )
                        {
                            // A failing entry is traced and the loop moves on, unless the process
                            // is set to terminate on unhandled exceptions; in that case the
                            // exception leaves the worker thread.
                            currentKeywords.TraceEvent ( TraceEventType.Error, 0, "Assignment failed with {0}",
                                exception );
                            if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        public void Dispose() { activeUserData?.Dispose(); }

        private class LineTree
        {
            private readonly NetworkControlId   currentKeywords;
            private readonly NetworkFunctionId activeUserData;

            public LineTree(NetworkControlId currentKeywords, NetworkFunctionId activeUserData)
            {
                this.currentKeywords = currentKeywords;
                this.activeUserData  = activeUserData;
            }

            public NetworkControlId ControlId => currentKeywords;

            public NetworkFunctionId FunctionId => activeUserData;
        }
    }
}
