/*
 * Wraps the facade ConMon client so that subscription, messaging and registration requests from
 * any thread are placed in two concurrent queues and run later on the Dante runtime's work
 * callback, within a time budget. On each callback it first applies any pending auto-connect
 * request. Then, only while connected, it cancels requests older than the timeout and runs queued
 * work until the facade's active request limit is reached. Incoming control, monitoring and
 * metering messages go to the base class first, then to a vendor handler chosen by vendor id, then
 * to event subscribers through the profiler. Connection, domain and DDM events restore channel
 * registrations and subscriptions on (re)connect and invalidate device channel subscriptions on
 * loss. Disposal of the client and its config runs only on the event loop thread; calls from other
 * threads hand the object to the runtime's disposal queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using PRIRORA.DanteDotNet;
using NetworkTypes;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using SubscriptionRequest = DanteFacade.ConMon.SubscriptionRequest;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Client that defers facade calls to the runtime's event loop and fans received messages out
    /// to vendor handlers and events; all queued work runs inside IntervalElapsed.
    /// </summary>
    public class Client : DanteFacade.ConMon.Client
    {
        #region Constructors

        /// <summary>
        /// The static trace source is passed to the base constructor, which is possible because it
        /// is static and exists before any instance field. The three arguments are asserted
        /// non-null before any of them is dereferenced.
        /// </summary>
        public Client(ClientConfig config, DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime)
            : base(config, dapiEnvironment, trace)
        {
            PriroraAssert.Assert(config != null, "config != null");
            PriroraAssert.Assert(dapiEnvironment != null, "dapiEnvironment != null");
            PriroraAssert.Assert(danteRuntime != null, "danteRuntime != null");

            _name = config.Name;
            // The profiler wraps every queued action and every raised event below, so it must
            // exist before the work callback is registered.
            _profiler = new Profiler(this) { PunctualityThresholdInTicks = 20 };
            _channelRegistrar = new ChannelRegistrar(this);
            _deviceChannelSubscriber = new DeviceChannelSubscriber(this);
            _globalChannelSubscriber = new GlobalChannelSubscriber(this);
            _vendorMessageHandlers = config.VendorMessageHandlerCollection;
            FenrovoVendorMessagesHandler = config.FenrovoVendorMessagesHandler;

            _danteRuntime = danteRuntime;
            // Registering the callbacks last means the runtime can only call IntervalElapsed and
            // WorkIsAvailable after every field they read is assigned.
            DanteRuntime.RegisterWorkCallback(DanteRuntime.WorkCallbackId.Client, IntervalElapsed);
            DanteRuntime.RegisterHasWorkCallback(WorkIsAvailable);
        }

        #endregion

        #region Properties

        private DanteRuntime DanteRuntime { get { return _danteRuntime; } }
        public override string Name { get { return _name; } }
        public Profiler Profiler { get { return _profiler; } }
        public ChannelRegistrar ChannelRegistrar { get { return _channelRegistrar; } }
        public DeviceChannelSubscriber DeviceChannelSubscriber { get { return _deviceChannelSubscriber; } }
        public GlobalChannelSubscriber GlobalChannelSubscriber { get { return _globalChannelSubscriber; } }
        /// <summary>
        /// The setter allows swapping the handler collection at run time; ProcessMessage tolerates
        /// it being null, which Dispose relies on.
        /// </summary>
        public VendorMessageHandlerCollection VendorMessageHandlers { get { return _vendorMessageHandlers; } set { _vendorMessageHandlers = value; } }

        /// <summary>
        /// The keep-alive server of this client; null until a <see cref="KeepaliveEnvironment"/> is given.
        /// </summary>
        public KeepaliveServer KeepaliveServer { get; private set; }

        /// <summary>
        /// The environment keep-alive runs in; setting it starts this client's keep-alive server.
        /// </summary>
        public KeepaliveEnvironment KeepaliveEnvironment
        {
            // Returns the environment last assigned; it stays null until the setter runs.
            get { return _keepaliveEnvironment; }
            set
            {
                _keepaliveEnvironment = value;
                // Each assignment builds a new KeepaliveServer from the given value, so assigning
                // twice replaces the earlier server instance.
                KeepaliveServer = new KeepaliveServer(this, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the request for the next IntervalElapsed, which applies it before the connected
        /// check, so auto-connect is enabled even while disconnected. Only one request may be
        /// pending; a second call before the callback runs fails the assertion.
        /// </summary>
        internal void RequestEnableClientAutoConnect(DanteFacade.BlankRequest request, bool cancel = false)
        {
            PriroraAssert.Assert(_enableClientAutoConnectRequest == null, "Already have a pending enable client auto-connect request.");
            _enableClientAutoConnectRequest = request;
        }

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive; its name
        /// includes the client name so threads of several clients can be told apart.
        /// </summary>
        public void StartDiagnosticSummaryThread()
        {
            var threadName = Name + " diagnostic summary message loop";
            var diagnosticSummaryThread = new Thread(DiagnosticSummaryThreadMethod) { Name = threadName, IsBackground = true };
            diagnosticSummaryThread.Start();
        }

        /// <summary>
        /// Stops the summary loop through the base class; the thread then leaves DiagnosticSummary
        /// and runs its finally block.
        /// </summary>
        public void StopDiagnosticSummaryThread()
        {
            StopDiagnosticSummary();
        }

        /// <summary>
        /// Any exception from the summary loop is swallowed, and StopDiagnosticSummary always runs
        /// on exit, so the loop is left stopped whether it ended normally or by throwing.
        /// </summary>
        private void DiagnosticSummaryThreadMethod()
        {
            try
            {
                DiagnosticSummary();
            }
            catch (Exception)
            {
                // Do nothing
            }
            finally
            {
                StopDiagnosticSummary();
            }
        }

        /// <summary>
        /// Re-exposes the base limit and count publicly.
        /// </summary>
        public ushort MaxSubscriptions => base.MaxSubscriptions;
        public ushort NumSubscriptions => base.NumSubscriptions;

        /// <summary>
        /// Looks up the base class's record for one channel of the given type and name.
        /// </summary>
        internal DanteFacade.ConMon.ClientSubscription GetSubscription(DanteFacade.ConMon.ChannelType channelType, string channelName)
        {
            return base.GetSubscription(channelType, channelName);
        }

        /// <summary>
        /// Reports only global subscription on the channel type, not per-device subscriptions.
        /// </summary>
        internal bool IsSubscribed(DanteFacade.ConMon.ChannelType channelType)
        {
            return base.IsGloballySubscribedOnChannel(channelType);
        }

        /// <summary>
        /// These Request methods do not call the facade directly; each wraps the call in a closure
        /// that SubmitRequestWork later runs on the event loop thread. The flag passed as the
        /// second argument selects which queue the closure goes into.
        /// </summary>
        internal void RequestSubscribe(SubscriptionRequest request, bool cancel = false)
        {
            HandleRequest(() => Subscribe(request), cancel);
        }

        internal void RequestUnsubscribe(SubscriptionRequest request, bool cancel = false)
        {
            HandleRequest(() => Unsubscribe(request), cancel);
        }

        internal void RequestGlobalSubscribe(DanteFacade.ConMon.GlobalSubscriptionRequest request, bool cancel = false)
        {
            HandleRequest(() => GlobalSubscribe(request), cancel);
        }

        internal void RequestGlobalUnsubscribe(DanteFacade.ConMon.GlobalSubscriptionRequest request, bool cancel = false)
        {
            HandleRequest(() => GlobalUnsubscribe(request), cancel);
        }

        /// <summary>
        /// The isRetry flag is passed in the same position as cancel in the other Request methods,
        /// so it picks the queue in the same way.
        /// </summary>
        public void RequestSendControlMessage(DanteFacade.ConMon.TxMessageRequest request, bool isRetry = false)
        {
            HandleRequest(() => SendControlMessage(request), isRetry);
        }

        public void RequestSendMonitoringMessage(DanteFacade.ConMon.TxMessageRequest request, DanteFacade.ConMon.ChannelType channelType, bool isRetry = false)
        {
            HandleRequest(() => SendMonitoringMessage(request, channelType), isRetry);
        }

        internal void RequestRegisterForControlMessages(DanteFacade.ValueRequest<bool> request, bool cancel = false)
        {
            HandleRequest(() => RegisterForControlMessages(request), cancel);
        }

        internal void RequestRegisterForMonitoringMessages(DanteFacade.ConMon.MonitoringMessageRequest request, bool cancel = false)
        {
            HandleRequest(() => RegisterForMonitoringMessages(request), cancel);
        }

        /// <summary>
        /// When enqueue is true the work goes to the request queue, otherwise to the cancel queue.
        /// The caller's member name is captured automatically and later shown in the profiler
        /// label, for example "SubmitRequestWork (RequestSubscribe)".
        /// </summary>
        private void HandleRequest(Action action, bool enqueue = false, [CallerMemberName] string context = "")
        {
            var queue = enqueue ? _requestWorkerThreadQueue : _cancelWorkerThreadQueue;
            queue.Enqueue(new RequestWork(action, context));
        }

        /// <summary>
        /// IsProcessingCancel is true only when both queues are empty, so this returns true when
        /// the facade has pending requests or when either queue holds work.
        /// </summary>
        public bool WorkIsAvailable()
        {
            return base.PendingRequestCount > 0 || !IsProcessingCancel;
        }

        /// <summary>
        /// Always returns true. The elapsed interval is the time budget shared by both submit
        /// steps.
        /// </summary>
        private bool IntervalElapsed(uint elapsedMilliseconds)
        {
            // If we need to enable auto connect, do so.
            if (_enableClientAutoConnectRequest != null)
            {
                base.EnableClientAutoConnect(_enableClientAutoConnectRequest);
                _enableClientAutoConnectRequest = null;
            }

            // Nothing below runs until the client is connected, so queued work waits in the queues
            // while disconnected.
            if (State != DanteFacade.ConMon.ClientState.Connected)
            {
                return true;
            }

            var pendingRequestCount = base.PendingRequestCount;

            // Report any changes in pending request count
            if (pendingRequestCount != _oldPendingRequestCount)
            {
                // The count is stored so the verbose trace fires only when it changes, not on
                // every tick.
                _oldPendingRequestCount = pendingRequestCount;

                Trace.TraceEvent(TraceEventType.Verbose, 0, "SubmitPendingRequests: DAPI pending request count {0}, request collection count {1}", pendingRequestCount,
                                           base.RequestCollectionCount);
            }

            var sw = Stopwatch.StartNew();

            SubmitCancelWork(elapsedMilliseconds);
            // The request step gets whatever the cancel step left of the budget. For example, with
            // 50 ms elapsed and 12 ms spent cancelling, submitting gets 38 ms. If cancelling took
            // longer than the interval, the value is negative, and SubmitRequestWork yields before
            // running any item.
            SubmitRequestWork(elapsedMilliseconds - sw.ElapsedMilliseconds);
            
            sw.Stop();

            return true;
        }

        /// <summary>
        /// Cancels every facade request older than CancelTimeoutMilliseconds (10 s), checking the
        /// budget before each one. Requests left over when it yields are still old on the next tick
        /// and are picked up again then.
        /// </summary>
        private void SubmitCancelWork(long timeoutMilliseconds)
        {
            // Start a stopwatch. We don't want this thread to hog the process forever
            var sw = Stopwatch.StartNew();

            // Assume that we will finish this round of cancels within the timeout
            var completed = true;

            // We'll be counting actions performed
            uint counter = 0;

            // This is a potentially long running process if lots of requests start timing out at the same time
            // (perhaps many commands are being made while the system is loaded).
            // Cancel timed out request
            foreach (var request in base.AllRequests.Where(r => r.Age > CancelTimeoutMilliseconds))
            {
                // If this process has been running for too long, yield
                if (sw.ElapsedMilliseconds > timeoutMilliseconds)
                {
                    // The "C" or "A" flag in the summary trace records whether the round finished
                    // or yielded.
                    completed = false;
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "CancelTimedOutRequests - yielding after {0} items in {1} ms", counter, sw.ElapsedMilliseconds);
                    break;
                }

                // Each cancellation runs through the profiler with a fixed label, so its timing is
                // recorded like other work.
                Profiler.DoWork(() => CancelRequest(request, true), "SubmitCancelWork");

                counter++;
            }

            sw.Stop();

            var timeTakenMilliseconds = sw.ElapsedMilliseconds;

            if (counter > 0)
            {
                // The summary is traced only when at least one request was cancelled, which keeps
                // idle ticks silent.
                Trace.TraceEvent(TraceEventType.Verbose, 0, "CancelTimedOutRequests ended. {0,2} requests in {1,3} ms {2}", counter, timeTakenMilliseconds, (completed ? "C" : "A"));
            }
        }

        /// <summary>
        /// Runs queued closures until the facade reaches its active request limit, both queues are
        /// empty, or the time budget is spent. Each closure usually adds one pending facade
        /// request, which moves the loop toward the limit.
        /// </summary>
        private void SubmitRequestWork(long timeoutMilliseconds)
        {
            // Start a stopwatch. We don't want this thread to hog the process forever
            var sw = Stopwatch.StartNew();

            // Assume that we will finish this round of submit within the timeout
            var completed = true;

            // The queued-item count is traced only when it differs from the last traced value.
            if (RequestWorkCount != _oldRequestWorkCount)
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork started. {0} items currently queued. Timeout {1} ms.", RequestWorkCount, timeoutMilliseconds);
                _oldRequestWorkCount = RequestWorkCount;
            }

            // We'll be counting actions performed
            uint counter = 0;

            // We're going to enqueue up to the dapi request limit.
            // These requests are queued up and sent through to ConMon as allowed.

            while (base.PendingRequestCount < base.ActiveRequestsLimit && !IsProcessingCancel)
            {
                // If this process has been running for too long, yield for heartbeat timer to call us back
                if (sw.ElapsedMilliseconds > timeoutMilliseconds)
                {
                    completed = false;
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - yielding after {0} requests in {1} ms", counter, sw.ElapsedMilliseconds);
                    break;
                }

                // Retrieve next item to process
                RequestWork requestWork;
                // The request queue is drained before the cancel queue. The loop condition has
                // just checked that one of them is non-empty.
                GetNextRequestWork(out requestWork);

                try
                {
                    // An exception from one closure is logged and the loop moves on to the next
                    // item, so one failing request does not stop the rest of the batch.
                    Profiler.DoWork(requestWork.Action, "SubmitRequestWork (" + requestWork.Context + ")");
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to invoke request work with {0}", ex));
                }
                finally
                {
                    // The work item is disposed whether its action succeeded or threw.
                    requestWork.Dispose();
                }

                counter++;
            }

            sw.Stop();

            var timeTakenMilliseconds = sw.ElapsedMilliseconds;

            if (counter > 0)
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork ended. {0,2} requests in {1,3} ms {2}", counter, timeTakenMilliseconds, (completed ? "C" : "A"));
            }
        }

        /// <summary>
        /// The base class updates its own subscription state first, so the device subscriber sees
        /// the updated records.
        /// </summary>
        protected override void ProcessSubscriptionChanges(DanteFacade.ConMon.ClientSubscription[] changedSubscriptions)
        {
            base.ProcessSubscriptionChanges(changedSubscriptions);
            DeviceChannelSubscriber.ProcessSubscriptionChanges(changedSubscriptions);
        }

        /// <summary>
        /// Order: base handling, then the vendor handler for the message's vendor id, then
        /// ReceivedControlMessage subscribers through the profiler. A vendor handler exception is
        /// logged inside ProcessMessage and does not stop the event from being raised.
        /// </summary>
        protected override void ProcessControlMessage(DanteFacade.ConMon.RxMessage message)
        {
            base.ProcessControlMessage(message);
            RelayControlMessage(message);
            Profiler.DoWork(ReceivedControlMessage, new ControlMessageEventArgs(message));
        }

        /// <summary>
        /// Same three-step order as control messages; the channel type and direction are passed to
        /// both the vendor handler and the event arguments.
        /// </summary>
        protected override void ProcessMonitoringMessage(DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection, DanteFacade.ConMon.RxMessage message)
        {
            base.ProcessMonitoringMessage(channelType, channelDirection, message);
            RelayMonitoringMessage(channelType, channelDirection, message);
            Profiler.DoWork(ReceivedMonitoringMessage, new MonitoringMessageEventArgs(message, channelType, channelDirection));
        }

        /// <summary>
        /// Metering messages skip vendor handlers and only raise ReceivedMeteringMessage through
        /// the overridable OnReceivedMeteringMessage.
        /// </summary>
        protected override void ProcessMeteringMessage(DanteFacade.ConMon.ChannelDirection channelDirection, DanteFacade.ConMon.MeteringRxMessage message)
        {
            base.ProcessMeteringMessage(channelDirection, message);
            OnReceivedMeteringMessage(new MeteringMessageEventArgs(message));
        }

        /// <summary>
        /// The first transition into Connected only sets _hasBeenConnected and does not restore
        /// registrations. After that, Connected after not-connected restores registrations and
        /// subscriptions. Leaving Connected invalidates device subscriptions and raises
        /// Disconnected. Moves between two non-connected states do nothing.
        /// </summary>
        protected override void HandleStateChanged(DanteFacade.ConMon.ClientState oldState)
        {
            base.HandleStateChanged(oldState);

            var isConnected = State == DanteFacade.ConMon.ClientState.Connected;

            if (_hasBeenConnected)
            {
                var wasConnected = oldState == DanteFacade.ConMon.ClientState.Connected;

                if (isConnected)
                {
                    // We've been reconnected after being disconnected
                    if (!wasConnected)
                    {
                        ConMonClientConnectedSubscribed("ConMon Client reconnected");
                    }
                }
                else
                {
                    // We've been disconnected after being connected
                    if (wasConnected)
                    {
                        ConMonClientDisconnectedOrSubscriptionChanging("ConMon Client disconnected");
                        // Raised after the subscriptions are invalidated, so handlers see the
                        // invalidated state.
                        Disconnected?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            else
            {
                if (isConnected)
                {
                    _hasBeenConnected = true;
                }
            }
        }

        /// <summary>
        /// Device subscriptions are invalidated before the browser is told the domain is changing.
        /// </summary>
        protected override void HandleDomainChangingEvent()
        {
            base.HandleDomainChangingEvent();
            ConMonClientDisconnectedOrSubscriptionChanging("domain changing");

            DanteAPI.Browser.HandleDomainChanging();
        }

        /// <summary>
        /// Reuses the reconnect path, so registrations and subscriptions are rebuilt for the new
        /// domain.
        /// </summary>
        protected override void HandleDomainChangedEvent()
        {
            base.HandleDomainChangedEvent();
            ConMonClientConnectedSubscribed("domain changed");
        }

        /// <summary>
        /// A DDM reconnect restores registrations and subscriptions; a DDM loss only invalidates
        /// device subscriptions, the same as a ConMon disconnect.
        /// </summary>
        protected override void HandleDdmConnectionChangedEvent(bool ddmIsConnected)
        {
            base.HandleDdmConnectionChangedEvent(ddmIsConnected);

            if (ddmIsConnected)
            {
                ConMonClientConnectedSubscribed("DDM (re)connected");
            }
            else
            {
                ConMonClientDisconnectedOrSubscriptionChanging("DDM disconnected");
            }
        }

        private void ConMonClientConnectedSubscribed(string reason)
        {
            // Register our channels. This will subscribe us when appropriate.
            trace.TraceEvent(TraceEventType.Verbose, 0, "Restoring channel registrations and subscriptions because {0}", reason);
            // Order: channels are registered first, then global subscriptions are made, then
            // device subscriptions are reverted.
            ChannelRegistrar.RegisterChannels();
            GlobalChannelSubscriber.Subscribe();
            DeviceChannelSubscriber.Revert();
        }

        private void ConMonClientDisconnectedOrSubscriptionChanging(string reason)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Invalidating channel subscriptions because {0}", reason);
            // Only device channel subscriptions are invalidated here; registrations and global
            // subscriptions are left untouched.
            DeviceChannelSubscriber.Invalidate();
        }

        /// <summary>
        /// Picks the handler by the message header's vendor id. A null collection or an unknown
        /// vendor means the message is ignored without logging. A handler exception is logged with
        /// the source device id and vendor and is not rethrown.
        /// </summary>
        private void ProcessMessage(DanteFacade.ConMon.RxMessage message, System.Action<VendorMessageHandler> actionToPerform)
        {
            PriroraAssert.Assert(message != null, "message != null");
            PriroraAssert.Assert(actionToPerform != null, "actionToPerform != null");

            var messageHandler = VendorMessageHandlers?.GetHandler(message.Head.VendorId);
            if (messageHandler == null)
            {
                return;
            }

            try
            {
                actionToPerform(messageHandler);
            }
            catch (Exception ex)
            {
                // In development mode the log holds the full exception and message payload;
                // otherwise it holds only the exception message.
                var exString = ProcessUtil.IsInDevelopmentMode ? string.Format("\n{0}\n{1}", ex, message.Payload) : ex.Message;
                Trace.TraceEvent(TraceEventType.Error, 0, "Client encountered exception processing message from id={0} [vendor={1}]: {2}.", message.Head.SourceDeviceId, messageHandler.VendorId, exString);
            }
        }

        private void RelayControlMessage(DanteFacade.ConMon.RxMessage message)
        {
            PriroraAssert.Assert(message != null, "message != null");
            ProcessMessage(message, handler => handler.HandleControlMessage(message));
        }

        private void RelayMonitoringMessage(DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection, DanteFacade.ConMon.RxMessage message)
        {
            PriroraAssert.Assert(message != null, "message != null");
            ProcessMessage(message, handler => handler.HandleMonitoringMessage(message, channelType, channelDirection));
        }

        /// <summary>Raised when the client loses its connection to the ConMon server.</summary>
        public event EventHandler Disconnected;

        public event EventHandler<ControlMessageEventArgs> ReceivedControlMessage;
        public event EventHandler<MonitoringMessageEventArgs> ReceivedMonitoringMessage;
        public event EventHandler<MeteringMessageEventArgs> ReceivedMeteringMessage;
        /// <summary>
        /// Raising goes through the profiler, as for the other two events; overrides should call
        /// this base method to keep that.
        /// </summary>
        protected virtual void OnReceivedMeteringMessage(MeteringMessageEventArgs e)
        {
            Profiler.DoWork(ReceivedMeteringMessage, e);
        }

        public override string ToString()
        {
            // Gives, for example, ConMon Client "Main" [Connected].
            return string.Format("ConMon Client \"{0}\" [{1}]", Name, State);
        }

        /// <summary>
        /// The work happens only on the event loop thread. From any other thread the client is
        /// queued with the runtime for disposal and this method returns without changing anything.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (DanteRuntime.IsOnEventLoopThread())
            {
                try
                {
                    if (disposing)
                    {
                        // Events and vendor handlers are cleared before the callbacks are
                        // unregistered, so no message reaches a subscriber during teardown.
                        ReceivedControlMessage = null;
                        ReceivedMonitoringMessage = null;
                        ReceivedMeteringMessage = null;
                        VendorMessageHandlers = null;

                        DanteRuntime.UnregisterHasWorkCallback(WorkIsAvailable);
                        DanteRuntime.UnregisterWorkCallback(DanteRuntime.WorkCallbackId.Client);

                        Profiler.Dispose();
                    }
                }
                finally
                {
                    // The base class is disposed even if cleanup above throws.
                    base.Dispose(disposing);
                }
            }
            else
            {
                DanteRuntime.QueueDisposal(this);
            }
        }

        #region Work Queue Access
        /// <summary>
        /// True only when both queues are empty. SubmitRequestWork's loop and WorkIsAvailable both
        /// test its negation, meaning some work is queued.
        /// </summary>
        private bool IsProcessingCancel { get { return _requestWorkerThreadQueue.IsEmpty && _cancelWorkerThreadQueue.IsEmpty; } }
        /// <summary>
        /// Used only for tracing; between the two Count reads, other threads may change either
        /// queue.
        /// </summary>
        private int RequestWorkCount { get { return _requestWorkerThreadQueue.Count + _cancelWorkerThreadQueue.Count; } }

        private bool GetNextRequestWork(out RequestWork requestWork)
        {
            // Short-circuit order gives the request queue priority; the cancel queue is tried only
            // when the request queue is empty.
            return _requestWorkerThreadQueue.TryDequeue(out requestWork) || _cancelWorkerThreadQueue.TryDequeue(out requestWork);
        }
        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every client instance; it is passed to the base constructor and also used by
        /// the restore and invalidate traces.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ConMonClient", SourceLevels.Information);
        private readonly DanteRuntime _danteRuntime;
        private readonly string _name;
        private readonly Profiler _profiler;
        private readonly ChannelRegistrar _channelRegistrar;
        private readonly DeviceChannelSubscriber _deviceChannelSubscriber;
        private readonly GlobalChannelSubscriber _globalChannelSubscriber;
        private VendorMessageHandlerCollection _vendorMessageHandlers;
        private KeepaliveEnvironment _keepaliveEnvironment;

        /// <summary>
        /// Stays false until the first time the client reaches Connected, and separates the first
        /// connection from later reconnections.
        /// </summary>
        private bool _hasBeenConnected;
        /// <summary>
        /// Set from any caller by RequestEnableClientAutoConnect and cleared after it is applied in
        /// IntervalElapsed.
        /// </summary>
        private DanteFacade.BlankRequest _enableClientAutoConnectRequest;

        /// <summary>
        /// Last pending-request count written to the trace; only changes are logged.
        /// </summary>
        private uint _oldPendingRequestCount;

        private int _oldRequestWorkCount;

        /// <summary>
        /// Facade requests older than this are cancelled by SubmitCancelWork.
        /// </summary>
        private const uint CancelTimeoutMilliseconds = 10000;

        // Queue actions to be performed on a worker thread
        private readonly ConcurrentQueue<RequestWork> _cancelWorkerThreadQueue = new ConcurrentQueue<RequestWork>();
        /// <summary>
        /// Concurrent queues let any thread enqueue, while only the work callback dequeues.
        /// </summary>
        private readonly ConcurrentQueue<RequestWork> _requestWorkerThreadQueue = new ConcurrentQueue<RequestWork>();
        #endregion
    }
    /// <summary>
    /// Carries the vendor handler collection and the Fenrovo handler into the client constructor
    /// along with the base name.
    /// </summary>
    public class ClientConfig : DanteFacade.ConMon.ClientConfig
    {
        private readonly VendorMessageHandlerCollection _vendorMessageHandlerCollection;
        private readonly DanteFacade.ConMon.FenrovoVendorMessagesHandler _fenrovoVendorMessagesHandler;

        public ClientConfig(string name, VendorMessageHandlerCollection vendorMessageHandlerCollection, DanteFacade.ConMon.FenrovoVendorMessagesHandler fenrovoVendorMessagesHandler)
            : base(name)
        {
            _vendorMessageHandlerCollection = vendorMessageHandlerCollection;
            _fenrovoVendorMessagesHandler = fenrovoVendorMessagesHandler;
        }

        public VendorMessageHandlerCollection VendorMessageHandlerCollection { get { return _vendorMessageHandlerCollection; } }
        public DanteFacade.ConMon.FenrovoVendorMessagesHandler FenrovoVendorMessagesHandler { get { return _fenrovoVendorMessagesHandler; } }

        /// <summary>
        /// Uses the same thread rule as Client.Dispose, with the static DanteAPI runtime: it
        /// disposes directly on the event loop thread, otherwise it queues itself for disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (DanteAPI.DanteRuntime.IsOnEventLoopThread())
            {
                base.Dispose(disposing);
            }
            else
            {
                DanteAPI.DanteRuntime.QueueDisposal(this);
            }
        }
    }
    /// <summary>
    /// Event data holding one client subscription, stored as given, including null.
    /// </summary>
    public class ClientSubscriptionEventArgs : EventArgs
    {
        private readonly DanteFacade.ConMon.ClientSubscription _subscription;

        public ClientSubscriptionEventArgs(DanteFacade.ConMon.ClientSubscription subscription)
        {
            _subscription = subscription;
        }

        public DanteFacade.ConMon.ClientSubscription Subscription
        {
            get { return _subscription; }
        }
    }
}
