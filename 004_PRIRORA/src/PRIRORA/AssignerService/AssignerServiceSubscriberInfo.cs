/*
 * Tracks one connected client of the assigner service and queues outgoing callback messages to it
 * through a per-subscriber Batcher. Callers hand elements to the Batch* methods and
 * ReturnNewFunctionAdded, which pass them to the batcher. The Batch* methods also stamp sequence
 * numbers under lockObj. The batcher's background thread wakes on a signal and takes the queued
 * lists and the current list under its own lock. It then sends each list to the client with one
 * ReturnBatch callback, and every successful send refreshes LastUpdateTicks while a failed send
 * aborts the channel and stops the thread. PrepareSubscriberForRemoval stops and waits for that
 * thread, after which the batching methods log errors instead of queuing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Diagnostics;

using PRIRORA.NetworkUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.Collections;

namespace PRIRORA.AssignerService
{
    public class AssignerServiceSubscriberInfo
    {
        private static readonly SeverityTraceSource srceDiags
            = new SeverityTraceSource("AssignerServiceSubscriberInfo");
        /// <summary>
        /// Serialises the Batch* methods so that sequence numbering and the hand-off to the batcher
        /// happen in the same order across threads.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Created in the constructor and set to null by PrepareSubscriberForRemoval, so code must
        /// check Active before touching it.
        /// </summary>
        private Batcher batcher;
        private readonly OperationContext context;
        /// <summary>
        /// The server location as the client reported it. It is passed back unchanged in every
        /// ReturnBatch call.
        /// </summary>
        private readonly ServerLocation clientsIdeaOfServerLocation;
        private readonly AssignerService service;
        /// <summary>
        /// Running sequence counter, pre-incremented under lockObj, so the first stamped event gets
        /// 1.
        /// </summary>
        private int eventNo;
        /// <summary>
        /// Environment.TickCount (milliseconds) at construction or at the end of the last
        /// successful batch send. The batcher thread writes it while the public getter can be
        /// called from other threads, hence the separate lastUpdateLockObj.
        /// </summary>
        private int lastUpdateTicks;

        private ClientConnectionData connData;
        private readonly string diagName;
        /// <summary>
        /// Cleared once by PrepareSubscriberForRemoval and never set back to true.
        /// </summary>
        private bool active = true;
        /// <summary>
        /// Null until CallbackVersion first asks the client, then cached, including the fallback
        /// value of 1.
        /// </summary>
        private int? callbackVersion;
        private SurfaceId surfaceId;
        private readonly object lastUpdateLockObj = new object();

        /// <summary>
        /// ConnectionData must be assigned before the Batcher is created and diagName is built,
        /// because both read Name, EndpointType and InstanceId from it. The batcher thread starts
        /// inside this constructor, so the subscriber can queue output as soon as it exists.
        /// </summary>
        public AssignerServiceSubscriberInfo(OperationContext context, ClientConnectionData clientConnection, ServerLocation clientsIdeaOfServerLocation, AssignerService service)
        {
            ConnectionData = clientConnection;
            this.context = context;
            this.clientsIdeaOfServerLocation = clientsIdeaOfServerLocation;
            this.service = service;
            batcher = new Batcher(this);
            // Fixed at construction, so log lines still identify the client after removal.
            diagName = Name + "|" + ConnectionData.EndpointType + "|" + ClientInstanceId;

            // Without an Index the surface ID is left unassigned and only an error is logged;
            // construction still succeeds.
            if (clientConnection.Index.HasValue)
            {
                SurfaceId = new SurfaceId(clientConnection.ConnectivityMode, clientConnection.Index.Value);
            }
            else
            {
                srceDiags.TraceEvent(TraceEventType.Error, 0, "AssignerServiceSubscriberInfo: Could not set Surface ID as Index was null.");
            }

            // Gives LastUpdateTicks a starting value before any batch has been sent.
            LastUpdateTicks = Environment.TickCount;
        }

        public SurfaceId SurfaceId
        {
            get { return surfaceId; }
            set { surfaceId = value; }
        }

        public ServerLocation ClientsIdeaOfServerLocation { get { return clientsIdeaOfServerLocation; } }

        public ClientConnectionData ConnectionData
        {
            get { return connData; }
            private set { connData = value; }
        }

        /// <summary>
        /// Returns the flag and logs an error when it is false, but never throws, so each caller
        /// decides how to treat an inactive subscriber. Context uses it only for the log and
        /// returns the context regardless.
        /// </summary>
        private bool CheckActive()
        {
            if (!active)
                srceDiags.TraceEvent(TraceEventType.Error, 0,
                    "CheckActive: Attempt to access a subscriber {0} which has been prepared for removal.", diagName);
            return active;
        }

        /// <summary>
        /// Blocks until the batcher thread leaves its loop, including any send already in progress.
        /// Elements still waiting are discarded rather than sent. Call it once only, since batcher
        /// is null afterwards.
        /// </summary>
        public void PrepareSubscriberForRemoval()
        {
            active = false;
            batcher.TerminateAndCleanUp();
            batcher = null;
        }

        public bool Active { get { return active; } }

        public OperationContext Context
        {
            get
            {
                CheckActive();
                return context;
            }
        }

        /// <summary>
        /// The client machine name alone; DiagName adds the endpoint type and instance ID to tell
        /// clients apart.
        /// </summary>
        public string Name { get { return ConnectionData.EndpointMachineName; } }

        public int ClientInstanceId { get { return ConnectionData.InstanceId; } }

        public string DiagName { get { return diagName; } }

        public int LastUpdateTicks
        {
            get
            {
                lock (lastUpdateLockObj)
                    return lastUpdateTicks;
            }
            set
            {
                lock (lastUpdateLockObj)
                    lastUpdateTicks = value;
            }
        }

        /// <summary>
        /// Used by the batcher thread when a send fails. Abort tears the channel down immediately
        /// rather than closing it gracefully, and a channel that is already Closed is left alone.
        /// </summary>
        public void AbortChannel()
        {
            CheckActive();
            if (Context.Channel.State != CommunicationState.Closed)
            {
                Context.Channel.Abort();
            }
        }

        /// <summary>
        /// Asks the client over the callback channel only on the first call, and that request-reply
        /// call waits for the client's answer. Any exception is treated as version 1 and cached, so
        /// the client is not asked again.
        /// </summary>
        public int CallbackVersion()
        {
            if (!callbackVersion.HasValue)
            {
                try
                {
                    callbackVersion = Context.GetCallbackChannel<IAssignerServiceCallback>().AssignerServiceCallbackVersion();
                }
                catch (Exception)
                {
                    srceDiags.TraceEvent(TraceEventType.Error, 0,
                        "CallbackVersion: Failed to determine callback version.");
                    // We must have been speaking to an old client, so return 1.
                    callbackVersion = 1;
                }
            }
            return callbackVersion.Value;
        }

        /// <summary>
        /// Queues a clone of the caller's args and, on success, replaces the caller's reference
        /// with that clone so the caller sees the stamped sequence number. Example: with eventNo at
        /// 41, a non-timecode value is stamped 42. The counter advances before AddToBatch, so a
        /// failed add leaves a gap in the numbering, keeps e pointing at the original and is
        /// logged, not rethrown.
        /// </summary>
        public void BatchSpecificReturnProxyDisplay(int functionHandle, ref ValueEventArgs e)
        {
            if (CheckActive())
            {
                lock (lockObj)
                {
                    ValueEventArgs eClone = (ValueEventArgs)(e.Clone());

                    // TimecodeValueEventArgs.SequenceNo is only set to 
                    // (int)TimecodeArgSpecialSequenceNo.KeepAliveOrTimeSync when 
                    // an instance is created. To avoid logging warnings about out 
                    // of order sequence numbers we will ignore those types.

                    if (!(eClone is TimecodeValueEventArgs))
                        eClone.SequenceNo = ++eventNo;
                    try
                    {
                        batcher.AddToBatch(new ReturnProxyDisplayBatchElem(functionHandle, eClone));
                        e = eClone;
                    }
                    catch (Exception ex)
                    {
                        srceDiags.TraceEvent(TraceEventType.Error, 0,
                            "BatchSpecificReturnProxyDisplay: Failed for subscriber {0} because {1}", diagName, ex);
                    }
                }
                return;
            }
            srceDiags.TraceEvent(TraceEventType.Error, 0
                , "BatchSpecificReturnProxyDisplay: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Follows the same clone, stamp and replace pattern as the display method, but every
        /// PrepareEventArgs is stamped, with no type exemption.
        /// </summary>
        public void BatchSpecificReturnProxyPrepareAndControlHandle(int functionHandle, int controlHandle, ref PrepareEventArgs e)
        {
            if (CheckActive())
            {
                lock (lockObj)
                {
                    PrepareEventArgs eClone = (PrepareEventArgs)(e.Clone());
                    eClone.SequenceNo = ++eventNo;
                    try
                    {
                        batcher.AddToBatch(new ReturnProxyPrepareAndControlInfoBatchElem(functionHandle, controlHandle, eClone));
                        e = eClone;
                    }
                    catch (Exception ex)
                    {
                        srceDiags.TraceEvent(TraceEventType.Error, 0,
                            "BatchSpecificReturnProxyPrepareAndControlHandle: Failed for subscriber {0} because {1}", diagName, ex);
                    }
                }
                return;
            }
            srceDiags.TraceEvent(TraceEventType.Error, 0
                , "BatchSpecificReturnProxyPrepareAndControlHandle: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Carries only handles, so nothing is cloned and no sequence number is consumed.
        /// </summary>
        public void BatchReturnExpiredFunctionHandle(int functionHandle, int controlHandle)
        {
            if (CheckActive())
            {
                lock (lockObj)
                    try
                    {
                        batcher.AddToBatch(new ReturnExpiredFunctionHandleBatchElem(functionHandle, controlHandle));
                    }
                    catch (Exception ex)
                    {
                        srceDiags.TraceEvent(TraceEventType.Error, 0,
                            "BatchReturnExpiredFunctionHandle: Failed for subscriber {0} because {1}", diagName, ex);
                    }
                return;
            }
            srceDiags.TraceEvent(TraceEventType.Error, 0,
                "BatchReturnExpiredFunctionHandle: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Prints the batcher metrics only while active, because the batcher is null after removal.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Active {1}", preamble, active);
            Console.WriteLine("{0}Subscriber's (other end's) EndpointType [{1}]", preamble, ConnectionData.EndpointType);
            Console.WriteLine("{0}Subscriber's (other end's) name \"{1}\"", preamble,
                                                                    ConnectionData.EndpointMachineName);
            Console.WriteLine("{0}Subscriber's (other end's) instance ID [{1}]", preamble, ConnectionData.InstanceId);
            Console.WriteLine("{0}Subscriber's (other end's) idea of our location [{1}]", preamble, clientsIdeaOfServerLocation);
            Console.WriteLine("{0}Service callback version [{1}]", preamble, callbackVersion.HasValue ? callbackVersion.Value.ToString() : "Not Determined");
            Console.WriteLine("{0}Subscriber's (other end's) Surface ID [{1}]", preamble, SurfaceId);
            Console.WriteLine("{0}Detailed Connection info:", preamble);
            ConnectionData.Show(preamble + "  ");
            if (active)
            {
                Console.WriteLine("{0}Batcher Metrics:", preamble);
                batcher.Metrics.Show(preamble + "  ");
            }

            Console.WriteLine("{0}Infomation on AssignerService:", preamble);
            service.Show(preamble + "  ");
        }

        /// <summary>
        /// Reads the channel state from ConnectionData rather than from the operation context,
        /// printing "null" when there is no channel.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}:ChanState={3}:Active={4}", ConnectionData.EndpointMachineName
                , ComponentTypeEx.ShortEnumName(ConnectionData.EndpointType)
                , ConnectionData.InstanceId, ConnectionData.Channel != null ?
                        ConnectionData.Channel.State.ToString() :
                        "null", active);
        }

        /// <summary>
        /// Unlike the Batch* methods it takes no lock on lockObj, stamps no sequence number and has
        /// no try/catch, so an exception from AddToBatch reaches the caller.
        /// </summary>
        internal void ReturnNewFunctionAdded(FunctionId functionId)
        {
            if (CheckActive())
            {
                batcher.AddToBatch(new ReturnNewFunctionAddedElem()
                {
                    FunctionId = new FunctionId(functionId),
                });
                return;
            }
            srceDiags.TraceEvent(TraceEventType.Error, 0
                , "BatchSpecificReturnNewFunctionAdded: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        ///  A small container for the batcher's metrics,
        ///  so that they can be shown in the AssignerService Console window.
        /// </summary>
        internal class BatcherMetrics
        {
            private int maxBatchQueueDepth;
            private int maxTimeTakenForQueueSend;
            private int maxTotalCount;
            private int maxTimeTakenForElemListSend;
            private int totalElementCount;
            private int maxTimeTakenForIndividualElemSend;
            private int totalSendCallCount;
            /// <summary>
            /// Sum of milliseconds spent in ReturnBatch calls. It is a double, so the average in
            /// Show divides in floating point.
            /// </summary>
            private double aggregateSendCallTicks;

            public BatcherMetrics()
            {
            }

            /// <summary>
            /// Used by Batcher.Metrics to hand out a copy instead of the live instance the sender
            /// thread keeps updating.
            /// </summary>
            public BatcherMetrics(BatcherMetrics batcherMetrics)
            {
                MaxBatchQueueDepth = batcherMetrics.MaxBatchQueueDepth;
                MaxTimeTakenForQueueSend = batcherMetrics.MaxTimeTakenForQueueSend;
                MaxTimeTakenForElemListSend = batcherMetrics.MaxTimeTakenForElemListSend;
                MaxTotalCount = batcherMetrics.MaxTotalCount;
                TotalElementCount = batcherMetrics.TotalElementCount;
                MaxTimeTakenForIndividualElemSend = batcherMetrics.MaxTimeTakenForIndividualElemSend;
                TotalSendCallCount = batcherMetrics.TotalSendCallCount;
                AggregateSendCallTicks = batcherMetrics.AggregateSendCallTicks;
            }

            public int MaxBatchQueueDepth
            {
                get { return maxBatchQueueDepth; }
                set { maxBatchQueueDepth = value; }
            }

            public int MaxTimeTakenForQueueSend
            {
                get { return maxTimeTakenForQueueSend; }
                set { maxTimeTakenForQueueSend = value; }
            }

            public int MaxTotalCount
            {
                get { return maxTotalCount; }
                set { maxTotalCount = value; }
            }

            public int MaxTimeTakenForElemListSend
            {
                get { return maxTimeTakenForElemListSend; }
                set { maxTimeTakenForElemListSend = value; }
            }

            public int TotalElementCount
            {
                get { return totalElementCount; }
                set { totalElementCount = value; }
            }

            public int MaxTimeTakenForIndividualElemSend
            {
                get { return maxTimeTakenForIndividualElemSend; }
                set { maxTimeTakenForIndividualElemSend = value; }
            }

            public int TotalSendCallCount
            {
                get { return totalSendCallCount; }
                set { totalSendCallCount = value; }
            }

            public double AggregateSendCallTicks
            {
                get { return aggregateSendCallTicks; }
                set { aggregateSendCallTicks = value; }
            }

            public override string ToString()
            {
                return String.Format(
                        "Max queue depth={0}: max queue send time={1}ms: max elemList send time={2}ms",
                        MaxBatchQueueDepth,
                        MaxTimeTakenForQueueSend,
                        MaxTimeTakenForElemListSend);
            }

            /// <summary>
            /// lock(this) is the same monitor the batcher takes with lock(metrics), but Show is
            /// reached through Batcher.Metrics, which returns a separate copy.
            /// </summary>
            public void Show(string linePrefix)
            {
                lock (this)
                {
                    Console.WriteLine("{0}Max queue depth {1} batches of items.", linePrefix, MaxBatchQueueDepth);
                    Console.WriteLine("{0}Max total count {1} items.", linePrefix, MaxTotalCount);
                    Console.WriteLine("{0}Max queue send time {1}ms.", linePrefix, MaxTimeTakenForQueueSend);
                    Console.WriteLine("{0}Max elem list send time {1}.", linePrefix, MaxTimeTakenForElemListSend);
                    Console.WriteLine("{0}Total elements sent {1}", linePrefix, TotalElementCount);
                    Console.WriteLine("{0}Total WCF calls made {1}", linePrefix, TotalSendCallCount);
                    // A double divided by an int: 250 ms over 5 calls prints 50, and before any
                    // call 0/0 prints NaN.
                    Console.WriteLine("{0}Total / Average WCF call time {1} {2}", linePrefix, AggregateSendCallTicks, AggregateSendCallTicks / TotalSendCallCount);
                    Console.WriteLine("{0}Longest WCF call time {1}", linePrefix, maxTimeTakenForIndividualElemSend);
                }
            }
        }

        /// <summary>
        /// Runs one background sender thread per subscriber. Producers append to the current list,
        /// and once it holds 100 elements the next add moves it onto batchQueue and starts a new
        /// list. The sender swaps both out under lockObj and sends outside the lock, so producers
        /// never wait on the network.
        /// </summary>
        private class Batcher
        {
            /// <summary>
            /// Used twice: as the list size that triggers queuing and as the millisecond threshold
            /// above which a slow send is logged.
            /// </summary>
            private const int batchLowWatermark = 100;
            private List<AssignerBatchElem> batch;
            private readonly AssignerServiceSubscriberInfo parent;
            private readonly string diagPrefix;
            /// <summary>
            /// Full lists awaiting send. The sender replaces the whole queue with a fresh one
            /// instead of draining it in place, which keeps its hold on lockObj short.
            /// </summary>
            private Queue<List<AssignerBatchElem>> batchQueue = new Queue<List<AssignerBatchElem>>();
            private readonly object lockObj = new object();
            /// <summary>
            /// Auto-reset, so several adds between wake-ups collapse into one wake-up. The sender
            /// then takes everything accumulated, and an add made during a send sets it again for
            /// the next pass.
            /// </summary>
            private readonly AutoResetEvent batchQueueAddItemWaitHandle = new AutoResetEvent(false);
            /// <summary>
            /// Manual-reset and set by the thread after it leaves its loop, so TerminateAndCleanUp
            /// can wait for it. If the thread already stopped after a failed send, the wait returns
            /// at once.
            /// </summary>
            private readonly ManualResetEvent threadWaitHandle = new ManualResetEvent(false);
            /// <summary>
            /// Cleared by TerminateAndCleanUp or by the sender after a failed send. Once it is
            /// false, AddToBatch drops elements with a log entry.
            /// </summary>
            private bool running = true;
            private readonly BatcherMetrics metrics = new BatcherMetrics();

            public Batcher(AssignerServiceSubscriberInfo parent)
            {
                this.parent = parent;
                this.diagPrefix = parent.Name + "|" + parent.ConnectionData.EndpointType;
                Thread thread = new Thread(new ThreadStart(BatchSender))
                {
                    IsBackground = true,
                    Priority = ThreadPriority.Normal,
                    Name = String.Format("Assigner Output Batcher {0}", diagPrefix),
                };
                thread.Start();
                ThreadManager.Add(thread);
            }

            private string DiagInstancePrefix { get { return diagPrefix + "|" + parent.ClientInstanceId; } }

            /// <summary>
            /// Returns a copy taken under lockObj; the sender also reads its previous maximum
            /// through this.
            /// </summary>
            public BatcherMetrics Metrics
            {
                get
                {
                    lock (lockObj)
                        return new BatcherMetrics(metrics);
                }
            }

            /// <summary>
            /// Signals the wake event so that a thread parked in WaitOne loops round, sees running
            /// false and exits; the method then waits for the exit signal before discarding the
            /// lists.
            /// </summary>
            public void TerminateAndCleanUp()
            {
                running = false;
                batchQueueAddItemWaitHandle.Set();
                threadWaitHandle.WaitOne();
                lock (lockObj)
                {
                    if (batch != null)
                        batch.Clear();
                    batch = null;
                    batchQueue.Clear();
                    batchQueue = null;
                }
            }

            /// <summary>
            /// Example: with 100 elements in the current list, the 101st add enqueues those 100 and
            /// starts a new list that holds only the new element.
            /// </summary>
            public void AddToBatch(AssignerBatchElem elem)
            {
                if (running)
                {
                    lock (lockObj)
                    {
                        if (batch != null && batch.Count >= batchLowWatermark)
                        {
                            batchQueue.Enqueue(batch);
                            batch = null;
                        }
                        if (batch == null)
                            batch = new List<AssignerBatchElem>();

                        var proxyElem = elem as ReturnProxyDisplayBatchElem;
                        bool added = false;

                        // Timecode displays are coalesced. A newer TimecodeValueEventArgs with the
                        // same function handle and the same runtime args type overwrites the
                        // latest matching entry in the current list instead of being appended.
                        // Lists already queued are not searched.
                        if (proxyElem != null && proxyElem.Display is TimecodeValueEventArgs)
                        {
                            for (int i = batch.Count - 1; i >= 0; i--)
                            {
                                var proxyElem2 = batch[i] as ReturnProxyDisplayBatchElem;
                                if (proxyElem2 != null && proxyElem2.FunctionHandle == proxyElem.FunctionHandle
                                    && proxyElem2.Display.GetType() == proxyElem.Display.GetType())
                                {
                                    // The replacement takes the old entry's position, so it is
                                    // sent where the earlier timecode would have been, relative to
                                    // other elements.
                                    batch[i] = elem;
                                    added = true;
                                    break;
                                }
                            }
                        }
                        if (!added)
                        {
                            batch.Add(elem);
                        }
                        // Signalled after every add, replacements included, so the sender wakes
                        // for any new content.
                        batchQueueAddItemWaitHandle.Set();
                    }
                }
                else
                {
                    // The ShouldTrace check skips building DiagInstancePrefix when error tracing
                    // is off.
                    if (srceDiags.Switch.ShouldTrace(TraceEventType.Error))
                        srceDiags.TraceEvent(TraceEventType.Error, 0
                            , "AddToBatch: Call to add message to stopped batcher {0}", DiagInstancePrefix);
                }
            }

            /// <summary>
            /// Each pass waits for a signal, takes the queued lists and the current list under
            /// lockObj, then sends the queued lists oldest first and the current list last, one
            /// ReturnBatch call per list. This keeps element order, because the current list always
            /// holds newer elements than anything queued.
            /// </summary>
            private void BatchSender()
            {
                ThreadManager.Add();
                while (running)
                {
                    try
                    {
                        batchQueueAddItemWaitHandle.WaitOne();
                        // Re-checked after waking because TerminateAndCleanUp uses the same event
                        // to stop the thread.
                        if (running)
                        {
                            Queue<List<AssignerBatchElem>> queuedBatches = null;
                            List<AssignerBatchElem> singleBatchList;

                            int totalItems = 0;

                            // Starts from the recorded maximum, so the value passed to
                            // UpdateSendMetrics never lowers it.
                            int maxListTime = Metrics.MaxTimeTakenForElemListSend;

                            int startTicks;

                            lock (lockObj)
                            {
                                // The queue send time measured from here covers the swap and every
                                // send in this pass.
                                startTicks = Environment.TickCount;

                                // Records queue depth before the swap. It re-enters lockObj, which
                                // C# monitors allow on the same thread.
                                GetMoreMetrics();

                                if (batchQueue.Count > 0)
                                {
                                    queuedBatches = batchQueue;
                                    batchQueue = new Queue<List<AssignerBatchElem>>();
                                }

                                // May be null when an earlier pass already took the elements whose
                                // signal woke this one.
                                singleBatchList = batch;
                                batch = null;
                            }

                            if (running)
                            {
                                List<AssignerBatchElem> batchItem;

                                // Queued lists come first, then the current list, then null, which
                                // ends the loop. Example: two queued lists and a current list give
                                // three ReturnBatch calls, and the fourth iteration finds null and
                                // exits. A failed send also ends the loop.
                                do
                                {
                                    if (queuedBatches != null && queuedBatches.Count > 0)
                                    {
                                        batchItem = queuedBatches.Dequeue();
                                    }
                                    else
                                    {
                                        batchItem = singleBatchList;
                                        singleBatchList = null;
                                    }

                                    if (batchItem != null)
                                    {
                                        if (running)
                                        {
                                            try
                                            {
                                                var currentElemTicks = Environment.TickCount;

                                                totalItems += batchItem.Count;

                                                DisplaySingleBatch(batchItem);

                                                int endTicks = Environment.TickCount;

                                                parent.LastUpdateTicks = endTicks;

                                                // TickCount differences stay correct across its
                                                // wrap-around because the int subtraction runs
                                                // unchecked.
                                                var timeForThisBatch = endTicks - currentElemTicks;

                                                if (timeForThisBatch > maxListTime)
                                                    maxListTime = timeForThisBatch;

                                                // Reuses batchLowWatermark as a 100 ms threshold for
                                                // the slow-send warning.
                                                if (timeForThisBatch > batchLowWatermark)
                                                {
                                                    srceDiags.TraceEvent(TraceEventType.Warning, 0
                                                        , "BatchSender: {0} elem List send time for {1} elems was {2}ms"
                                                        , DiagInstancePrefix, batchItem.Count, timeForThisBatch);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                srceDiags.TraceEvent(TraceEventType.Error, 0,
                                                    "BatchSender: Failed to return batch to client {0} because {1}",
                                                    DiagInstancePrefix, ex.Message);
                                                // A failed send aborts the channel and stops the
                                                // thread for good. The remaining lists from this
                                                // pass are dropped, and later adds are rejected.
                                                parent.AbortChannel();
                                                running = false;
                                            }
                                        }
                                    }
                                    Thread.Yield();
                                } while (batchItem != null && running);

                                // Still runs after a failed send in this pass, because running was
                                // checked only before the loop.
                                UpdateSendMetrics(maxListTime, Environment.TickCount - startTicks, totalItems);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        srceDiags.TraceEvent(TraceEventType.Error, 0
                            , "BatchSender: Unhandled exception for batcher {0}: {1}", DiagInstancePrefix, ex);
                        // Otherwise the exception is logged and swallowed, and the loop goes back
                        // to waiting for the next signal.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
                    }
                    Thread.Yield();
                }

                srceDiags.TraceEvent(TraceEventType.Information, 0,
                    "BatchSender: Batcher {0} terminating...", DiagInstancePrefix);

                // Releases TerminateAndCleanUp once the loop has ended.
                threadWaitHandle.Set();
            }

            /// <summary>
            /// Sends only while the channel is Opened. In any other state the list is logged and
            /// dropped without counting as a failure, so the thread keeps running. Only the
            /// ReturnBatch call is timed into the per-call metrics, and as a one-way call that time
            /// covers handing the message to the transport, not the client's processing.
            /// </summary>
            private void DisplaySingleBatch(List<AssignerBatchElem> batch)
            {
                if (parent.Context.Channel.State == CommunicationState.Opened)
                {
                    int twcf = Environment.TickCount;

                    parent.Context.GetCallbackChannel<IAssignerServiceCallback>().
                        ReturnBatch(parent.service.ServerInstanceId, parent.clientsIdeaOfServerLocation,
                        new AssignerBatchSend(batch));

                    int twcf_str = Environment.TickCount - twcf;

                    lock (metrics)
                    {
                        if (twcf_str > metrics.MaxTimeTakenForIndividualElemSend)
                            metrics.MaxTimeTakenForIndividualElemSend = twcf_str;
                        metrics.AggregateSendCallTicks += twcf_str;
                        metrics.TotalSendCallCount++;
                    }
                }
                else
                {
                    srceDiags.TraceEvent(TraceEventType.Error, 0,
                        "BatchSender: Cannot send batch as channel is not opened {0}", DiagInstancePrefix);
                }
            }

            /// <summary>
            /// tmel is the longest list send, tqsend the whole pass and tel the element count.
            /// Maxima are replaced only when exceeded, while the element total accumulates. lockObj
            /// is taken before metrics, the same nesting as GetMoreMetrics.
            /// </summary>
            private void UpdateSendMetrics(int tmel, int tqsend, int tel)
            {
                lock (lockObj)
                {
                    lock (metrics)
                    {
                        if (tqsend > metrics.MaxTimeTakenForQueueSend)
                            metrics.MaxTimeTakenForQueueSend = tqsend;
                        if (tel > metrics.MaxTotalCount)
                            metrics.MaxTotalCount = tel;
                        if (tmel > metrics.MaxTimeTakenForElemListSend)
                            metrics.MaxTimeTakenForElemListSend = tmel;
                        metrics.TotalElementCount += tel;
                    }
                }
            }

            /// <summary>
            /// Samples the depth at wake-up, before the sender empties the queue. Example: three
            /// full lists waiting when the sender wakes make MaxBatchQueueDepth at least 3.
            /// </summary>
            private void GetMoreMetrics()
            {
                lock (lockObj)
                {
                    lock (metrics)
                    {
                        if (batchQueue.Count > metrics.MaxBatchQueueDepth)
                            metrics.MaxBatchQueueDepth = batchQueue.Count;
                    }
                }
            }
        }
    }
}
