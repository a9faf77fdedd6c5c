/*
 * Wraps the facade domain handler so that domain operations run from a work queue drained by the
 * Dante runtime. Request methods enqueue a closure over the caller's request, and the runtime asks
 * HasQueuedWork whether to call ProcessQueuedWork, which runs queued actions within a time budget.
 * GetCurrentDomainInfo, and IsInManagedDomain through it, block the caller until the queued action
 * finishes or times out. Base-class state and domain-data changes are forwarded to lock-free
 * events, and disposal is handed to the runtime when it is called off the event loop thread.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using DanteFacade;
using DanteFacade.Domains;
using static PRIRORA.DanteDotNet.DanteRuntime;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Domains
{
    /// <summary>Handles Dante domain-related features.</summary>
    public class DomainHandler : DanteFacade.Domains.DomainHandler
    {
        /// <summary>
        /// Ten seconds: how long an off-loop GetCurrentDomainInfo caller waits before giving up,
        /// returning null unless the request has already succeeded.
        /// </summary>
        private const int RequestTimeoutMilliseconds = 10000;
        private readonly DanteRuntime danteRuntime;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DomainHandler", SourceLevels.Information);
        /// <summary>
        /// Filled from any thread by the Request methods and drained in FIFO order by
        /// ProcessQueuedWork.
        /// </summary>
        private readonly ConcurrentQueue<Action> workQueue = new ConcurrentQueue<Action>();
        private EventHandler stateChanged;
        private EventHandler domainDataChanged;

        public DomainHandler(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime) : base(dapiEnvironment, traceSource)
        {
            this.danteRuntime = danteRuntime;

            // Until these are registered nothing drains workQueue; Dispose unregisters both.
            this.DanteRuntime.RegisterWorkCallback(WorkCallbackId.reasonID, ProcessQueuedWork);
            this.DanteRuntime.RegisterHasWorkCallback(HasQueuedWork);
        }

        private DanteRuntime DanteRuntime
        {
            get { return danteRuntime; }
        }


        public event EventHandler StateChanged
        {
            add
            {
                // Lock-free subscribe: the handler is combined onto the snapshot and published
                // only if the field still holds that snapshot; otherwise another add or remove
                // won, and the loop retries with the value CompareExchange returned.
                var current = stateChanged;
                EventHandler previous;
                do
                {
                    previous = current;

                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);

                    current = Interlocked.CompareExchange(ref stateChanged, combined, previous);
                }
                while (current != previous);
            }

            remove
            {
                var current = stateChanged;
                EventHandler previous;
                do
                {
                    previous = current;

                    // Same retry loop as add, using Delegate.Remove; removing a handler that is
                    // not subscribed leaves the list unchanged.
                    EventHandler combined = (EventHandler)Delegate.Remove(previous, value);

                    current = Interlocked.CompareExchange(ref stateChanged, combined, previous);
                }
                while (current != previous);
            }
        }

        public DomainHandlerState State
        {
            // Reads the base class's LastKnownState without queuing, so it may not reflect
            // requests still waiting in workQueue.
            get { return LastKnownState; }
        }


        public event EventHandler DomainDataChanged
        {
            add
            {
                var current = domainDataChanged;
                EventHandler previous;
                do
                {
                    previous = current;

                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);

                    current = Interlocked.CompareExchange(ref domainDataChanged, combined, previous);
                }
                while (current != previous);
            }

            remove
            {
                var current = domainDataChanged;
                EventHandler previous;
                do
                {
                    previous = current;

                    EventHandler combined = (EventHandler)Delegate.Remove(previous, value);

                    current = Interlocked.CompareExchange(ref domainDataChanged, combined, previous);
                }
                while (current != previous);
            }
        }
        
        public void RequestStartDiscovery(DomainHandlerRequest request)
        {
            // Returns at once; StartDiscovery runs later inside ProcessQueuedWork, as do the
            // operations of the other Request methods below.
            workQueue.Enqueue(() => { StartDiscovery(request); });
        }

        public void RequestStopDiscovery(DomainHandlerRequest request)
        {
            workQueue.Enqueue(() => { StopDiscovery(request); });
        }

        public void RequestSetManualDdm(SetManualDdmRequest request)
        {
            workQueue.Enqueue(() => { SetManualDdm(request); });
        }

        public void RequestInitiateConnection(InitiateConnectionRequest request)
        {
            workQueue.Enqueue(() => { InitiateConnection(request); });
        }

        public void RequestDisconnect(DomainHandlerRequest request)
        {
            workQueue.Enqueue(() => { Disconnect(request); });
        }

        public void RequestGetAddress(GetAddressRequest request)
        {
            workQueue.Enqueue(() => { GetAddress(request); });
        }

        public void RequestGetDomainData(GetDomainDataRequest request)
        {
            workQueue.Enqueue(() => { GetDomainData(request); });
        }

        public void RequestGetCurrentDomainInfo(GetCurrentDomainInfoRequest request)
        {
            workQueue.Enqueue(() => { GetCurrentDomainInfo(request); });
        }

        public bool IsInUnmanagedDomain()
        {
            // True whenever IsInManagedDomain is false, including when not connected or when the
            // domain info could not be fetched.
            return !IsInManagedDomain();
        }

        public bool IsInManagedDomain()
        {
            // Checked first so that no blocking domain-info request is made while disconnected.
            if (State != DomainHandlerState.Connected)
            {
                return false;
            }

            DanteDomainInfo currentDomainInfo = GetCurrentDomainInfo();

            return currentDomainInfo != null && !currentDomainInfo.IsAdHocDomain;
        }

        public DanteDomainInfo GetCurrentDomainInfo()
        {
            var currentDomainInfoRequest = new GetCurrentDomainInfoRequest();

            // On the event loop thread the base method is called directly instead of queuing and
            // waiting.
            if (DanteRuntime.IsOnEventLoopThread())
            {
                base.GetCurrentDomainInfo(currentDomainInfoRequest);
            }
            else
            {
                // Signalled by the queued action after it has filled currentDomainInfoRequest; the
                // caller waits on it for at most RequestTimeoutMilliseconds.
                var requestCompletedEvent = new ManualResetEvent(false);
                workQueue.Enqueue(() =>
                {
                    GetCurrentDomainInfo(currentDomainInfoRequest);
                    requestCompletedEvent.Set();
                });

                try
                {
                    // On timeout the action stays queued and may still run later; the method falls
                    // through and returns null unless the request has already succeeded.
                    if (!requestCompletedEvent.WaitOne(RequestTimeoutMilliseconds))
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Timed out waiting for current domain info request response");
                    }
                }
                catch (Exception)
                {
                }
            }

            // Failed or unfinished requests yield null rather than a partial info object.
            return currentDomainInfoRequest.WasSuccessful ? currentDomainInfoRequest.CurrentDomainInfo : null;
        }

        public void RequestSetCurrentDomain(SetCurrentDomainRequest request)
        {
            workQueue.Enqueue(() => { SetCurrentDomain(request); });
        }

        public void QueryWritePermissions(QueryWritePermissionRequest queryWritePermissionRequest)
        {
            workQueue.Enqueue(() => { QueryWritePermission(queryWritePermissionRequest); });
        }


        private bool HasQueuedWork()
        {
            return !workQueue.IsEmpty;
        }

        /// <summary>
        /// Runs queued actions until the queue is empty or the budget is spent, checking the budget
        /// before each action, so one long action can overrun it. E.g. with maxMilliseconds 5 and 3
        /// ms actions, actions start at 0 and 3 ms, and the check at 6 ms stops with 2 processed
        /// and completed false.
        /// </summary>
        private bool ProcessQueuedWork(uint maxMilliseconds)
        {
            var stopwatch = Stopwatch.StartNew();
            bool completed = true;
            uint processedCount = 0;
            while (HasQueuedWork())
            {
                if (stopwatch.ElapsedMilliseconds > maxMilliseconds)
                {
                    completed = false;
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                        "ProcessQueuedWork - yielding after {0} requests in {1} ms", processedCount, stopwatch.ElapsedMilliseconds);
                    break;
                }

                Action action;
                bool dequeued = workQueue.TryDequeue(out action);
                // A null action counts as a failed dequeue and also ends this pass.
                dequeued &= action != null;

                if (!dequeued)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to dequeue work action.");
                    break;
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception from one action is logged and counted, and processing continues
                    // with the next action.
                    traceSource.TraceEvent(TraceEventType.Error, 0, 
                        string.Format("Failed to invoke work action with {0}", ex));
                }
                processedCount++;
            }

            stopwatch.Stop();
            long elapsed = stopwatch.ElapsedMilliseconds;

            if (processedCount > 0)
            {
                // A marks a pass cut short by the time budget; C is logged otherwise, including
                // after a failed dequeue.
                traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}", processedCount, elapsed, (completed == true ? "C" : "A"));
            }

            // The result is true on every path, including yields and dequeue failures.
            return true;
        }

        protected override void HandleStateChanged(DomainHandlerState oldState, DomainHandlerState newState)
        {
            base.HandleStateChanged(oldState, newState);

            // Subscribers hear only real transitions; the sender is null, and the base handler has
            // already run.
            if (newState != oldState)
            {
                stateChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        protected override void HandleDomainDataChanged()
        {
            base.HandleDomainDataChanged();

            // Raised on every notification, with no check that the data actually differs.
            domainDataChanged?.Invoke(null, EventArgs.Empty);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Unregistering happens only on the event loop thread; from any other thread the whole
            // disposal, including the base call, is handed to DanteRuntime.QueueDisposal.
            if (DanteRuntime.IsOnEventLoopThread())
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        DanteRuntime.UnregisterHasWorkCallback(HasQueuedWork);
                        DanteRuntime.UnregisterWorkCallback(WorkCallbackId.reasonID);
                    }
                }
                finally
                {
                    // In finally so the base disposes even if unregistering throws.
                    base.Dispose(canDisposeManagedResources);
                }
            }
            else
            {
                DanteRuntime.QueueDisposal(this);
            }
        }
    }
}
