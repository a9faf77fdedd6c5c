/*
 * Keeps a client-side table of proxy functions and lets them expire after they stay unassigned.
 * Each function is reachable two ways: by a 1-based handle, which is its slot in proxyFunctions,
 * and by the 64-bit hash of its FunctionId in proxyFunctionsById. SelectMenu reuses or creates a
 * function and asks the client for a proxy control, and FindSymbol records each remote assignment
 * so UnregisterBookmark can replay them. A one-shot timer starts a low-priority thread that moves
 * aged expiry candidates into a queue and, after a further delay, asks the server to expire them.
 * The reconnect paths set the reconnecting flag and wait for that thread to finish before they
 * reset or recreate controls. Where locks nest, the order is proxyLock, then expiryCandidates,
 * then expiringFunctions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Assigner
{
    internal class SelectionAttribute
    {
        /// <summary>
        /// Handles start at 1, so handle h is stored in proxyFunctions[h - 1]; ExitOptions rejects
        /// anything below this.
        /// </summary>
        private const int FirstFunctionHandle = 1;
        /// <summary>
        /// Upper bound in milliseconds on how long FindPath waits for recreated proxy functions to
        /// connect.
        /// </summary>
        private const int ReconnectTimeoutMs = 30000;
        private const int ExpiryDelayMs = 10000;
        /// <summary>
        /// Delay before the expiry timer fires for the first time; after that each expiry pass
        /// re-arms it for 10 seconds.
        /// </summary>
        private const int FirstExpiryCheckMs = 60000;
        private const int ExpiryCheckIntervalMs = 10000;
        private readonly AssignerClient client;
        /// <summary>
        /// Accumulated Stopwatch ticks and counts for SelectMenu hits (local) and creations
        /// (remote); updated with Interlocked and reported by CloseIcon.
        /// </summary>
        private long remoteFindTicks;
        private long localFindTicks;
        private int remoteFindCount;
        private int localFindCount;
        /// <summary>
        /// Never periodic: created with Timeout.Infinite and re-armed by Change after each callback
        /// or expiry pass.
        /// </summary>
        private readonly Timer expireTimer;
        /// <summary>
        /// Non-null while CheckExpiry runs; the reconnect paths poll until CheckExpiry clears it in
        /// its finally block.
        /// </summary>
        private Thread expireThread;
        /// <summary>
        /// Guards proxyFunctions, proxyFunctionsById and spareIndexes, which must change together
        /// to stay consistent.
        /// </summary>
        private readonly object proxyLock = new object();
        /// <summary>
        /// Slots may hold null after an expiry frees them; their zero-based indexes then sit in
        /// spareIndexes.
        /// </summary>
        private readonly List<RegistryStream> proxyFunctions = new List<RegistryStream>();
        /// <summary>
        /// A function is removed from here when it enters the expiring queue, while its list slot
        /// keeps it until the expiry completes.
        /// </summary>
        private readonly Dictionary<ulong,RegistryStream> proxyFunctionsById = new Dictionary<ulong, RegistryStream>();
        /// <summary>
        /// Holds zero-based slot indexes, so SelectMenu adds 1 to turn one into a handle.
        /// </summary>
        private readonly Queue<int> spareIndexes = new Queue<int>();
        private readonly Dictionary<ulong, RemoteAssignment> remoteAssignments = new Dictionary<ulong, RemoteAssignment>();
        /// <summary>
        /// FIFO of entries restamped when enqueued; an entry is processed once its stamp is more
        /// than 10 seconds old.
        /// </summary>
        private readonly Queue<ExpiryEntry> expiringFunctions = new Queue<ExpiryEntry>();
        /// <summary>
        /// Candidates keyed by id hash; the AddTicks stamp lets CheckExpiry tell whether an entry
        /// was removed and re-added after it took its snapshot.
        /// </summary>
        private readonly Dictionary<ulong, ExpiryEntry> expiryCandidates = new Dictionary<ulong, ExpiryEntry>();
        private readonly object expireThreadLock = new object();
        /// <summary>
        /// Set by GenerateConnection and FindPath so the timer callback starts no expiry thread
        /// during a reconnect.
        /// </summary>
        private bool reconnecting;
        private int totalExpiries;
        private int totalExpiryReplies;
        /// <summary>
        /// Static, so each new instance replaces the trace source used by all instances.
        /// </summary>
        private static SeverityTraceSource trace;

        public SelectionAttribute(AssignerClient client, SeverityTraceSource traceSource, CmdLevel parentLevel)
        {
            this.client = client;
            trace = traceSource;
            // The callback runs once after 60 seconds; CheckExpiry or the callback itself
            // schedules the next run.
            expireTimer = new Timer(ExpireTimerCallback, this, FirstExpiryCheckMs, Timeout.Infinite);
            AddCommands(parentLevel);
        }

        internal AssignerClient UnregisterDisk
        {
            get { return client; }
        }

        /// <summary>
        /// Counts non-null slots whose AllocateAssistant is 0; empty slots are not counted.
        /// </summary>
        private int CountUnassigned()
        {
            lock (proxyLock)
                return proxyFunctions.Count(IsUnassigned);
        }

        public void DisposeTreeNode()
        {
            client.DisableInputtimout();
        }

        public void ConnectNode()
        {
            client.EnableInputTimoutAfterDelay();
        }

        /// <summary>
        /// Returns the function for an id, creating it on a miss. The lookup and the slot choice
        /// happen under the lock, so concurrent callers for the same id get the same object. A miss
        /// takes a spare slot if there is one, otherwise it appends. Example: 3 slots and no spares
        /// gives handle 4 at index 3; spare index 1 queued gives handle 2 stored at
        /// proxyFunctions[1].
        /// </summary>
        public RegistryStream SelectMenu(FunctionId functionId)
        {
            var stopwatch = Stopwatch.StartNew();
            RegistryStream function;
            int functionHandle;
            lock (proxyLock)
            {
                proxyFunctionsById.TryGetValue(functionId.HashU64, out function);
                // Local hit: only the lookup time is recorded, and the client is not called.
                if (function != null)
                {
                    stopwatch.Stop();
                    Interlocked.Add(ref localFindTicks, stopwatch.ElapsedTicks);
                    Interlocked.Increment(ref localFindCount);
                    return function;
                }

                var reuseSlot = false;
                if (spareIndexes.Count == 0)
                    functionHandle = proxyFunctions.Count + 1;
                else
                {
                    functionHandle = spareIndexes.Dequeue() + 1;
                    reuseSlot = true;
                }
                function = new RegistryStream(functionId, functionHandle, this);
                if (reuseSlot)
                    proxyFunctions[functionHandle - 1] = function;
                else
                    proxyFunctions.Add(function);
                // The miss was checked under this same lock, so the key cannot already be present
                // here.
                proxyFunctionsById.Add(functionId.HashU64, function);
            }
            // The remote call runs outside the lock. If it fails, the failure is only traced, and
            // the function stays registered and is still returned.
            try
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "FindServerFunction: calling CreateProxyControl");
                client.CreateProxyControlBatch(functionHandle, functionId);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "FindServerFunction: failed calling CreateProxy: {0}.", ex.Message);
            }
            // Remote timing includes the CreateProxyControlBatch call.
            stopwatch.Stop();
            Interlocked.Add(ref remoteFindTicks, stopwatch.ElapsedTicks);
            Interlocked.Increment(ref remoteFindCount);
            return function;
        }

        /// <summary>
        /// Records the assignment keyed by control hash, updating function and location in place
        /// when the control is already known, then sends it to the client. The stored record is
        /// what UnregisterBookmark replays.
        /// </summary>
        internal void FindSymbol(ControlId controlId, FunctionId functionId, AssignerFunctionLocation location)
        {
            lock (remoteAssignments)
            {
                RemoteAssignment assignment;
                if (remoteAssignments.TryGetValue(controlId.HashU64, out assignment))
                {
                    assignment.FunctionId = functionId;
                    assignment.FunctionLocation = location;
                }
                else
                    remoteAssignments.Add(controlId.HashU64, new RemoteAssignment(controlId, functionId, location));
            }
            // Sent outside the lock so the client call does not block other assignment updates.
            client.MakeAssignmentBatch(functionId, location, controlId);
        }

        /// <summary>
        /// Maps a handle to its function, returning null and tracing an error when the handle is
        /// outside 1..Count or its slot was freed. Example: with 5 slots, handles 0 and 6 are out
        /// of range.
        /// </summary>
        internal RegistryStream ExitOptions(int functionHandle)
        {
            RegistryStream function = null;
            lock (proxyLock)
            {
                if (functionHandle >= FirstFunctionHandle && functionHandle <= proxyFunctions.Count)
                {
                    if (proxyFunctions[functionHandle - 1] != null)
                        function = proxyFunctions[functionHandle - 1];
                    else
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "FindServerProxyFunction: Function for functionHandle {0} was NULL.", functionHandle);
                }
                else
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "FindServerProxyFunction: Called with out-of-range functionHandle {0} proxy list length is {1}",
                        functionHandle, proxyFunctions.Count);
            }
            return function;
        }

        /// <summary>
        /// Pauses expiry, optionally purges unassigned functions, calls SearchVector on every
        /// remaining function, and drops every pending expiry. Exceptions are only traced, and the
        /// flag is cleared in every case.
        /// </summary>
        internal void GenerateConnection(bool purge)
        {
            try
            {
                // Taken under expireThreadLock so the timer callback, which re-checks the flag
                // under the same lock, cannot start a thread after this point.
                lock (expireThreadLock)
                    reconnecting = true;
                // Polls every 100 ms until any running expiry pass ends.
                while (expireThread != null)
                    Thread.Sleep(100);
                if (purge)
                    PurgeFunctionsWithoutControls();
                lock (proxyLock)
                {
                    foreach (var function in proxyFunctions)
                        function?.SearchVector();
                }
                // Clearing both collections cancels pending expiries, so none of these functions
                // will be sent for expiry by a later pass.
                lock (expiryCandidates)
                    expiryCandidates.Clear();
                lock (expiringFunctions)
                    expiringFunctions.Clear();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ClearControlHandlesForAllFunctions: Got exception {0}",
                    ex);
            }
            finally
            {
                reconnecting = false;
            }
        }

        /// <summary>
        /// Compacts the table. Null and unassigned slots are dropped, unassigned entries leave the
        /// dictionary, and survivors are renumbered with BatchBuildMethod so each handle matches
        /// its new position. Example: [A, null, B(unassigned), C] becomes [A, C], with A given 1
        /// and C given 2. No null slots remain, so the spare queue is emptied.
        /// </summary>
        private void PurgeFunctionsWithoutControls()
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "PurgeProxyFunctionsWithNoControls: Purging functions without controls...");
            var removedFromDictionary = 0;
            int removedFromList;
            lock (proxyLock)
            {
                removedFromList = proxyFunctions.RemoveAll(IsNullOrUnassigned);
                // ToList materialises the matches first, because removing from a Dictionary while
                // enumerating it would throw.
                foreach (var entry in proxyFunctionsById.Where(HasNoAssignment).ToList())
                {
                    removedFromDictionary++;
                    proxyFunctionsById.Remove(entry.Key);
                }
                for (var index = 0; index < proxyFunctions.Count; index++)
                    proxyFunctions[index].BatchBuildMethod(index + 1);
                spareIndexes.Clear();
            }
            trace.TraceEvent(TraceEventType.Information, 0,
                "PurgeProxyFunctionsWithNoControls: Removed {0} from list {1} from dictionary.", removedFromList, removedFromDictionary);
        }

        /// <summary>
        /// Used only for statistics; null slots are not counted as unassigned.
        /// </summary>
        private static bool IsUnassigned(RegistryStream function)
        {
            return function != null && function.AllocateAssistant == 0;
        }

        /// <summary>
        /// Also removes freed slots, which is what lets PurgeFunctionsWithoutControls clear
        /// spareIndexes afterwards.
        /// </summary>
        private static bool IsNullOrUnassigned(RegistryStream function)
        {
            return function == null || function.AllocateAssistant == 0;
        }

        private static bool HasNoAssignment(KeyValuePair<ulong, RegistryStream> entry)
        {
            return entry.Value.AllocateAssistant == 0;
        }

        /// <summary>
        /// A function counts as still pending while ConnectStore returns true; null slots never
        /// count.
        /// </summary>
        private static bool IsAwaitingConnection(RegistryStream function)
        {
            return function != null && function.ConnectStore();
        }

        /// <summary>
        /// Copies the entry with its original stamp so CheckExpiry can later compare it with the
        /// live entry.
        /// </summary>
        private static ExpiryEntry CopyEntry(KeyValuePair<ulong, ExpiryEntry> entry)
        {
            return new ExpiryEntry(entry.Value.ProxyFunction) { AddTicks = entry.Value.AddTicks };
        }

        private static int GetAddTicks(ExpiryEntry entry)
        {
            return entry.AddTicks;
        }

        /// <summary>
        /// Recreates proxy controls for a snapshot of every slot. The asynchronous mode uses batch
        /// calls; the synchronous mode waits for each returned handle. The first exception marks
        /// failure and stops the loop. functionCount is the snapshot length, null slots included.
        /// The method returns false only when an exception stopped the loop.
        /// </summary>
        internal bool FindPath(bool asynchronous, bool waitForConnect, out int functionCount)
        {
            var startTicks = Environment.TickCount;
            var succeeded = true;
            try
            {
                lock (expireThreadLock)
                    reconnecting = true;
                // Same pause as in GenerateConnection: no expiry pass may run while controls are
                // rebuilt.
                while (expireThread != null)
                    Thread.Sleep(100);
                trace.TraceEvent(TraceEventType.Information, 0,
                    "RecreateProxyControlsForAllFunctions: Recreating proxy controls for {0} proxy functions for location {1}",
                    proxyFunctions.Count, client.ServerLocationFromClient);
                List<RegistryStream> functions;
                // Copied under the lock so the slow client calls below run without holding
                // proxyLock.
                lock (proxyLock)
                    functions = new List<RegistryStream>(proxyFunctions);
                var num = 0;
                foreach (var function in functions)
                {
                    if (function != null)
                    {
                        var controlHandle = -1;
                        try
                        {
                            // The trace text treats ChangeImage as the current control handle,
                            // with -1 meaning none.
                            if (trace.Switch.ShouldTrace(TraceEventType.Warning) && function.ChangeImage != -1)
                                trace.TraceEvent(TraceEventType.Warning, 0,
                                    "RecreateProxyControlsForAllFunctions: function {0} at location {1} has unexpectedly valid control handle {2}",
                                    function, client.ServerLocationFromClient, function.ChangeImage);
                            function.SearchVector();
                            if (asynchronous)
                            {
                                client.CreateProxyControlBatch(function.QuoteOutline,
                                    new FunctionId(function.Id));
                                // Sleeps 20 ms before the 1st, 101st, 201st and later batch calls,
                                // since num is tested before it is incremented.
                                if (num++ % 100 == 0)
                                    Thread.Sleep(20);
                            }
                            else
                                controlHandle = client.CreateProxyControl(function.QuoteOutline,
                                    new FunctionId(function.Id));
                        }
                        catch (Exception ex)
                        {
                            succeeded = false;
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "RecreateProxyControlsForAllFunctions: Encountered exception {0}", ex);
                            break;
                        }
                        // In synchronous mode a returned handle of -1 means failure; it is traced,
                        // but the loop continues and success is unchanged.
                        if (!asynchronous && controlHandle == -1)
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "RecreateProxyControlsForAllFunctions: Failed to recreate proxy control for function {0} at location {1}",
                                function, client.ServerLocationFromClient);
                    }
                }
                functionCount = functions.Count;
                // The non-short-circuit & gives the same result as && here. Waiting happens only
                // for asynchronous runs that were asked to wait, had functions and hit no
                // exception.
                if ((asynchronous & waitForConnect) && functions.Count > 0 && succeeded)
                    WaitForProxyFunctionsToConnect(functions, ReconnectTimeoutMs, true);
            }
            finally
            {
                reconnecting = false;
            }
            trace.TraceEvent(TraceEventType.Information, 0,
                "RecreateProxyControlsForAllFunctions: Recreating proxy controls for all proxy functions for location {0} completed {1} after {2}",
                client.ServerLocationFromClient, succeeded ? "OK" : "with WCF exceptions", Environment.TickCount - startTicks);
            return succeeded;
        }

        /// <summary>
        /// Polls once a second until nothing is pending or the timeout passes. With stopWhenStalled
        /// it also stops when the pending count did not change since the last poll. Example: 50,
        /// then 20, then 20 stops after the third poll. lastPending starts at 0, so a stall cannot
        /// be seen on the first poll. Returns true only if nothing is still pending at the end.
        /// </summary>
        private bool WaitForProxyFunctionsToConnect(List<RegistryStream> functions, int timeoutMs, bool stopWhenStalled)
        {
            var lastPending = 0;
            var startTicks = Environment.TickCount;
            while (Environment.TickCount < startTicks + timeoutMs)
            {
                var pending = functions.Count(IsAwaitingConnection);
                if (pending == 0 || pending == lastPending && stopWhenStalled)
                    break;
                lastPending = pending;
                Thread.Sleep(1000);
            }
            var failed = functions.Count(IsAwaitingConnection);
            if (failed > 0)
                trace.TraceEvent(TraceEventType.Error, 0,
                    "WaitForProxyFunctionsToConnect: Failed to reconnect {0} of {1} proxy functions at location {2} after {3}ms.",
                    failed, functions.Count, client.ServerLocationFromClient,
                    Environment.TickCount - startTicks);
            return failed == 0;
        }

        /// <summary>
        /// Waits on a snapshot of all slots for the full timeout, with no stall detection.
        /// </summary>
        public bool RegisterConfig(int timeoutMs)
        {
            List<RegistryStream> functions;
            lock (proxyLock)
                functions = new List<RegistryStream>(proxyFunctions);
            return WaitForProxyFunctionsToConnect(functions, timeoutMs, false);
        }

        /// <summary>
        /// Recreates the control for one function found by id; unknown ids are ignored. An
        /// exception from the client is treated like a returned -1 and traced.
        /// </summary>
        internal void CloseStore(FunctionId functionId)
        {
            RegistryStream function;
            lock (proxyLock)
                proxyFunctionsById.TryGetValue(functionId.HashU64, out function);
            if (function != null)
            {
                // The dictionary is keyed only by a 64-bit hash, so the full id details are
                // compared to catch a collision.
                PriroraAssert.Assert(function.Id.DetailsAreEqual(functionId),
                    "RecreateProxyControlsForThisFunction: Found the wrong proxy function. Hash collision?");
                if (function.ChangeImage != -1)
                    trace.TraceEvent(TraceEventType.Warning, 0,
                        "RecreateProxyControlsForThisFunction: Asked to recreate proxy control for a function {0} at location {1} which I already have a control handle for.",
                        function, client.ServerLocationFromClient);
                int controlHandle;
                try
                {
                    controlHandle = client.CreateProxyControl(function.QuoteOutline,
                        new FunctionId(function.Id));
                }
                catch (Exception)
                {
                    controlHandle = -1;
                }
                if (controlHandle == -1)
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "RecreateProxyControlsForThisFunction: Failed to recreate proxy control for function {0} at location {1}",
                        function, client.ServerLocationFromClient);
            }
        }

        /// <summary>
        /// Replays every recorded assignment through FindSymbol. It works on a copy so the lock is
        /// not held during client calls, and FindSymbol can take the same lock for each entry.
        /// </summary>
        internal void UnregisterBookmark()
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "RemakeRemoteAssignments: Asking location {0} to remake assignments we asked for...",
                client.ServerLocationFromClient);
            Dictionary<ulong, RemoteAssignment> assignments;
            lock (remoteAssignments)
                assignments = new Dictionary<ulong, RemoteAssignment>(remoteAssignments);
            foreach (var entry in assignments)
                FindSymbol(entry.Value.ControlId, entry.Value.FunctionId,
                    entry.Value.FunctionLocation);
            trace.TraceEvent(TraceEventType.Information, 0,
                "RemakeRemoteAssignments: Asking location {0} to remake assignments we asked for completed.",
                client.ServerLocationFromClient);
        }

        /// <summary>
        /// Starts the expiry thread unless a reconnect is in progress, in which case the timer is
        /// re-armed for 10 seconds. Exceptions are traced and rethrown only when ProcessUtil says
        /// unhandled exceptions terminate the process.
        /// </summary>
        private void ExpireTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ExpireTimerCallback");
                if (!reconnecting)
                {
                    lock (expireThreadLock)
                    {
                        // Checked again under the lock because a reconnect may have set the flag
                        // after the unlocked check.
                        if (reconnecting)
                            expireTimer.Change(10*1000, Timeout.Infinite);
                        else if (expireThread == null)
                        {
                            expireThread = new Thread(CheckExpiry)
                            {
                                Name = "Proxy Function Expiry",
                                Priority = ThreadPriority.Lowest
                            };
                            ThreadManager.Add(expireThread);
                            expireThread.Start();
                        }
                        else
                            trace.TraceEvent(TraceEventType.Error, 0, "Expire thread already running!");
                    }
                }
                else
                    expireTimer.Change(10*1000, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ExpireTimerCallback failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Makes a function an expiry candidate only if ChangeImage is not -1. An existing entry
        /// keeps its original stamp, so repeated calls do not delay expiry.
        /// </summary>
        public void ReplacePane(RegistryStream function)
        {
            lock (expiryCandidates)
            {
                if (function.ChangeImage != -1 && !expiryCandidates.ContainsKey(function.Id.HashU64))
                    expiryCandidates.Add(function.Id.HashU64, new ExpiryEntry(function));
            }
        }

        /// <summary>
        /// Removing a missing key does nothing, so this is safe to call for a function that is not
        /// a candidate.
        /// </summary>
        public void ResolveConfig(RegistryStream function)
        {
            lock (expiryCandidates)
                expiryCandidates.Remove(function.Id.HashU64);
        }

        /// <summary>
        /// Runs in two phases. First, candidates older than 10 seconds move into the expiring queue
        /// and leave the id dictionary, so SelectMenu builds a fresh function for that id. Second,
        /// queue entries older than another 10 seconds are sent to the server for expiry. The
        /// finally block always clears expireThread and re-arms the timer for 10 seconds.
        /// </summary>
        private void CheckExpiry()
        {
            try
            {
                ThreadManager.Add();
                var candidates = new List<ExpiryEntry>();
                lock (expiryCandidates)
                    candidates.AddRange(expiryCandidates.Select(CopyEntry));
                if (candidates.Count > 0)
                    trace.TraceEvent(TraceEventType.Information, 0, "CheckExpiry: {0} proxy functions in expire list.",
                        candidates.Count);
                // Sorting oldest first lets the loop stop at the first entry that is too young,
                // because every later entry is younger still.
                foreach (var candidate in candidates.OrderBy(GetAddTicks))
                {
                    // Example: stamped at 5000 with TickCount now 14000 gives 15000 >= 14000, so
                    // the loop stops.
                    if (candidate.AddTicks + 10*1000 >= Environment.TickCount)
                        break;
                    ExpiryEntry current;
                    lock (proxyLock)
                    {
                        lock (expiryCandidates)
                        {
                            // The entry may have been removed, or removed and re-added with a new
                            // stamp, since the snapshot; only an unchanged entry moves on.
                            if (expiryCandidates.TryGetValue(candidate.ProxyFunction.Id.HashU64, out current))
                            {
                                if (candidate.AddTicks == current.AddTicks)
                                {
                                    proxyFunctionsById.Remove(candidate.ProxyFunction.Id.HashU64);
                                    lock (expiringFunctions)
                                    {
                                        // Restamped so the second 10-second wait counts from entry
                                        // into the queue.
                                        candidate.AddTicks = Environment.TickCount;
                                        expiringFunctions.Enqueue(candidate);
                                    }
                                    expiryCandidates.Remove(candidate.ProxyFunction.Id.HashU64);
                                }
                                else
                                    trace.TraceEvent(TraceEventType.Error, 0,
                                        "CheckExpiry: Add ticks was different...");
                            }
                            else
                                trace.TraceEvent(TraceEventType.Information, 0,
                                    "CheckExpiry: Function was no longer in consider map.");
                        }
                    }
                }
                // Dequeues from the head while the head is older than 10 seconds; a young head or
                // an empty queue ends the loop.
                var expiredCount = 0;
                bool more;
                do
                {
                    ExpiryEntry entry;
                    lock (expiringFunctions)
                    {
                        entry = expiringFunctions.Count > 0 ? expiringFunctions.Peek() : null;
                        entry = entry != null && entry.AddTicks + 10*1000 < Environment.TickCount
                            ? expiringFunctions.Dequeue()
                            : null;
                        more = entry != null;
                    }
                    if (entry != null)
                        if (entry.ProxyFunction.AllocateAssistant == 0)
                        {
                            // At service version 4 and above, the slot stays occupied until the
                            // server's reply reaches IncreaseTemplate. Older versions free the
                            // slot right after the request.
                            if (client.ServiceVersion >= 4)
                            {
                                client.ExpireProxyControlBatch(entry.ProxyFunction.ChangeImage,
                                    entry.ProxyFunction.QuoteOutline, entry.ProxyFunction.Id);
                                entry.ProxyFunction.BuildDirectory();
                            }
                            else
                            {
                                client.ExpireProxyControlBatch(entry.ProxyFunction.ChangeImage,
                                    entry.ProxyFunction.QuoteOutline, entry.ProxyFunction.Id);
                                // The handle is read before ListEditor is called, and its slot is
                                // then nulled and queued for reuse.
                                var functionHandle = entry.ProxyFunction.QuoteOutline;
                                entry.ProxyFunction.ListEditor();
                                lock (proxyLock)
                                {
                                    proxyFunctions[functionHandle - 1] = null;
                                    spareIndexes.Enqueue(functionHandle - 1);
                                }
                            }
                            expiredCount++;
                        }
                        else
                        {
                            // An entry that became assigned goes back into the queue with a new
                            // stamp, so this pass will not dequeue it again.
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "CheckExpiry: Assigned function in expire queue! {0}", entry);
                            entry.AddTicks = Environment.TickCount;
                            lock (expiringFunctions)
                                expiringFunctions.Enqueue(entry);
                        }
                } while (more);
                if (expiredCount > 0)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "CheckExpiry: Expired {0} proxy functions...",
                        expiredCount);
                    totalExpiries += expiredCount;
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "CheckExpiry: Failed {0}", ex);
            }
            finally
            {
                lock (expireThreadLock)
                    expireThread = null;
                expireTimer.Change(10*1000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Handles a server report that a control function expired. The slot is freed only if it is
        /// occupied, EditView returns true and SortControl accepts both handles; each failed check
        /// is traced instead.
        /// </summary>
        public void IncreaseTemplate(int functionHandle, int controlHandle)
        {
            lock (proxyLock)
            {
                if (proxyFunctions[functionHandle - 1] != null)
                {
                    if (proxyFunctions[functionHandle - 1].EditView())
                    {
                        if (proxyFunctions[functionHandle - 1].SortControl(functionHandle, controlHandle))
                        {
                            proxyFunctions[functionHandle - 1].ListEditor();
                            proxyFunctions[functionHandle - 1] = null;
                            // The freed zero-based index lets SelectMenu reuse this slot.
                            spareIndexes.Enqueue(functionHandle - 1);
                            totalExpiryReplies++;
                        }
                        else
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "ServerHasExpiredControlFunction: Function or control handle wrong.");
                    }
                    else
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "ServerHasExpiredControlFunction: Function for function handle {0} has not expired!",
                            functionHandle);
                }
                else
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "ServerHasExpiredControlFunction: Function for function handle {0} was null.", functionHandle);
            }
        }

        /// <summary>
        /// Returns a snapshot array built under the lock, with the optional filter applied there.
        /// Functions already queued for expiry are left out, because they have left the dictionary.
        /// </summary>
        internal AssignableFunction[] JoinServer(Filter<AssignableFunction> filter)
        {
            lock (proxyLock)
            {
                IEnumerable<AssignableFunction> functions = proxyFunctionsById.Values.AsEnumerable();
                return filter == null ? functions.ToArray() : filter(functions).ToArray();
            }
        }

        /// <summary>
        /// Adds a command level named by the client's CommandLevelName, fills it with these
        /// diagnostics plus the client's terminal commands, then attaches it to the parent level.
        /// </summary>
        private void AddCommands(CmdLevel parentLevel)
        {
            var level = new CmdLevel(UnregisterDisk.CommandLevelName, "Assigner client diagnostics");
            level.AddCmd(new Cmd("LRass", "List remote assignments", ListRemoteAssignments));
            level.AddCmd(new Cmd("RRass", "Remake remote assignments", RemakeRemoteAssignmentsCmd));
            level.AddCmd(new Cmd("RPfuncs", "[async t/f] Reconnect all proxy functions.", ReconnectProxyFunctionsCmd));
            level.AddCmd(new Cmd("ShowRinfo", "Show the remote server info", ShowRemoteInfoCmd));
            level.AddCmd(new MenuSettings("LPfuncs",
                "[options] List proxy functions (case sensitive) Help for options.", null, this).Cmd);
            UnregisterDisk.AddTerminalCommands(level);
            parentLevel.AddCmd(level);
        }

        private void ListRemoteAssignments()
        {
            lock (remoteAssignments)
            {
                foreach (var entry in remoteAssignments)
                    entry.Value.Print();
            }
        }

        private void RemakeRemoteAssignmentsCmd()
        {
            UnregisterBookmark();
        }

        /// <summary>
        /// Reads an optional boolean for asynchronous mode, resets every function, then recreates
        /// all controls and waits for them. The total time is reported as an average per function.
        /// </summary>
        private void ReconnectProxyFunctionsCmd()
        {
            var asynchronous = false;
            if (!Singleton<Interp>.Instance.EndOfLine())
                asynchronous = Singleton<Interp>.Instance.GetBoolean();
            Console.WriteLine("RecreateProxyControlsForAllFunctions {0}",
                asynchronous ? "asynchronously" : "in-line");
            var startTicks = Environment.TickCount;
            GenerateConnection(false);
            int functionCount;
            var succeeded = FindPath(asynchronous, true, out functionCount);
            var endTicks = Environment.TickCount;
            Console.WriteLine("RecreateProxyControlsForAllFunctions {0} after {1}ms",
                succeeded ? "completed" : "FAILED", endTicks - startTicks);
            if (succeeded)
                Console.WriteLine("Reconnected {0} at {1}ms/ProxyControl.", functionCount,
                    (endTicks - startTicks)/(float) functionCount);
        }

        private void ShowRemoteInfoCmd()
        {
            Console.WriteLine("Remote server info for {0}", UnregisterDisk.CommandLevelName);
            CloseIcon("  ");
        }

        /// <summary>
        /// Reads each group of counts under its own lock, then prints after all locks are released.
        /// Ticks become milliseconds by dividing by Frequency/1000. Example: with Frequency
        /// 10,000,000, 50,000 ticks print as 5 ms.
        /// </summary>
        internal void CloseIcon(string indent)
        {
            int dictionaryCount, listLength, occupiedCount, spareCount, candidateCount, expiringCount, assignmentCount;
            lock (proxyLock)
            {
                dictionaryCount = proxyFunctionsById.Count;
                listLength = proxyFunctions.Count;
                occupiedCount = proxyFunctions.Count(function => function != null);
                spareCount = spareIndexes.Count;
            }
            lock (expiryCandidates)
                candidateCount = expiryCandidates.Count;
            lock (expiringFunctions)
                expiringCount = expiringFunctions.Count;
            lock (remoteAssignments)
                assignmentCount = remoteAssignments.Count;
            Console.WriteLine("{0}Proxy function dictionary count [{1}]", indent, dictionaryCount);
            Console.WriteLine("{0}Proxy function list length [{1}]", indent, listLength);
            Console.WriteLine("{0}Proxy function list locations which have a function[{1}]", indent, occupiedCount);
            Console.WriteLine("{0}Spare index queue count [{1}]", indent, spareCount);
            Console.WriteLine("{0}Proxy functions considered for expiry [{1}]", indent, candidateCount);
            Console.WriteLine("{0}Expiring functions [{1}]", indent, expiringCount);
            Console.WriteLine("{0}Total expiries [{1}] Total expiry replies [{2}]", indent,
                totalExpiries, totalExpiryReplies);
            Console.WriteLine("{0}Proxy functions which are not assigned [{1}]", indent, CountUnassigned());
            Console.WriteLine("{0}Number of remote finds [{1}]", indent, remoteFindCount);
            Console.WriteLine("{0}Number of local finds [{1}]", indent, localFindCount);
            Console.WriteLine("{0}Average time for remote find [{1}ms]", indent,
                remoteFindTicks/(Stopwatch.Frequency/1000f)/remoteFindCount);
            Console.WriteLine("{0}Average time for local find [{1}ms]", indent,
                localFindTicks/(Stopwatch.Frequency/1000f)/localFindCount);
            Console.WriteLine("{0}Total time for remote finds [{1}ms]", indent,
                remoteFindTicks/(Stopwatch.Frequency/1000f));
            Console.WriteLine("{0}Total time for local finds [{1}ms]", indent,
                localFindTicks/(Stopwatch.Frequency/1000f));
            Console.WriteLine("{0}Remote assignments [{1}]", indent, assignmentCount);
        }

        public override String ToString()
        {
            return string.Concat(UnregisterDisk.CommandLevelName, ": Connected=",
                (client.RegisterConfig() ? "Yes" : "No"), " Proxies=", (proxyFunctions.Count), 
                " Assignments=", (remoteAssignments.Count));
        }

        /// <summary>
        /// Links a control id that never changes to the function and location most recently
        /// requested for it.
        /// </summary>
        private class RemoteAssignment
        {
            private readonly ControlId controlId;
            private FunctionId functionId;
            private AssignerFunctionLocation functionLocation;

            public RemoteAssignment(ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
            {
                this.controlId = controlId;
                FunctionId = functionId;
                FunctionLocation = functionLocation;
            }

            public ControlId ControlId
            {
                get { return controlId; }
            }

            public FunctionId FunctionId
            {
                get { return functionId; }
                set { functionId = value; }
            }

            public AssignerFunctionLocation FunctionLocation
            {
                get { return functionLocation; }
                set { functionLocation = value; }
            }

            public void Print()
            {
                Console.WriteLine("[{0}] <-> [{1} {2}]", ControlId, FunctionId, FunctionLocation);
            }
        }

        /// <summary>
        /// Records when a function became an expiry candidate or entered the expiring queue, using
        /// Environment.TickCount milliseconds. The constructor stamps the current time, and
        /// CheckExpiry restamps the entry on each move into the queue.
        /// </summary>
        private class ExpiryEntry
        {
            private readonly RegistryStream proxyFunction;
            private int addTicks;

            public ExpiryEntry(RegistryStream proxyFunction)
            {
                this.proxyFunction = proxyFunction;
                AddTicks = Environment.TickCount;
            }

            public RegistryStream ProxyFunction
            {
                get { return proxyFunction; }
            }

            public int AddTicks
            {
                get { return addTicks; }
                set { addTicks = value; }
            }

            public override String ToString()
            {
                return String.Concat("Add Time: ", AddTicks, " Function:[", ProxyFunction, "]");
            }
        }
    }
}
