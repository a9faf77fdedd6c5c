using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.Browsing;
using NetworkNode = DanteFacade.Browsing.NetworkNode;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Browsing
{
    /// <summary>
    ///     .NET implementation of a network browser.
    /// </summary>
    public sealed partial class Browser : DanteFacade.Browsing.Browser
    {
        #region Constructors and destructors

        /// <summary>
        ///     Initializes an instance of the <see cref="Browser" />
        /// </summary>
        /// <param name="dapiEnvironment">The DAPI environment.</param>
        /// <param name="browseForSdps">If SDP information is required.</param>
        /// <param name="danteRuntime">Dante container.</param>
        public Browser(DapiEnvironment dapiEnvironment, bool browseForSdps, DanteRuntime danteRuntime)
            : base(dapiEnvironment, browseForSdps, Trace)
        {
            PriroraAssert.Assert(dapiEnvironment != null, nameof(dapiEnvironment) + " != null");

            this.buildTime = DateTime.Now;
            // The initial connection state is captured before subscribing, so later changes are
            // compared against it.
            hasNetworkConnection = DanteAPI.DanteNetworkConnectionAvailable;
            DanteAPI.DanteNetworkConnectionAvailableChanged += OnDanteNetworkConnectionAvailableChanged;

            this.DanteRuntime = danteRuntime;

            // The IsDone and HasWork callbacks are registered here. Dispose passes HasWork and the
            // same timeout to the runtime again.
            DanteRuntime.RegisterWorkCallback(DanteRuntime.WorkCallbackId.BrowserTearDownTimeoutMilliseconds, IsDone);
            DanteRuntime.RegisterHasWorkCallback(HasWork);
        }

        #endregion

        #region Fields

        private static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("Browser", SourceLevels.Information);

        /// <summary>
        /// A blocking queue of browse events, produced on the callback thread and consumed in order
        /// by the activity thread.
        /// </summary>
        private readonly BlockingCollection<BrowserActivity> BrowserActivityQueue =
            new BlockingCollection<BrowserActivity>(
                new ConcurrentQueue<BrowserActivity>());

        private CancellationTokenSource browserActivityThreadCancellation = new CancellationTokenSource();

        private readonly DanteRuntime DanteRuntime;

        private readonly DateTime buildTime;

        /// <summary>
        /// The map is keyed by NetworkNodeId. Each entry holds the pending status, the last raised
        /// status and any defer timer.
        /// </summary>
        private readonly Dictionary<uint, NodeStatusEntry> networkNodeStatusMap = new Dictionary<uint, NodeStatusEntry>();

        /// <summary>
        /// Rediscover, restart and reconfirm requests waiting for IsDone to run them.
        /// </summary>
        private readonly ConcurrentQueue<Action> workActions = new ConcurrentQueue<Action>();

        private Thread browserActivityThread;

        private const int DefaultMaximumBrowserTimeMilliseconds = 15000;
        private const int DefaultNetworkChangingDeferMilliseconds = 60000;

        private const int DefaultOnlineDeferMilliseconds = 1000;

        private volatile bool hasStarted;

        private bool hasNetworkConnection;

        #endregion

        #region Properties and Events

        /// <summary>
        ///     Returns a snapshot of browsing activity.
        /// </summary>
        public ActivitySnapshot ActivitySnapshot =>
            new ActivitySnapshot
            {
                NetworkChangeCount = NetworkChangeCount,
                NodeAdditionCount = NodeAdditionCount,
                NodeModificationCount = NodeModificationCount,
                NodeRemovalCount = NodeRemovalCount
            };

        /// <summary>
        ///     Gets the time this browser was constructed.
        /// </summary>
        public DateTime BuildTime => this.buildTime;

        /// <summary>
        ///     Gets the number of times the network has changed.
        /// </summary>
        public uint NetworkChangeCount { get; private set; }

        /// <summary>
        ///     Gets the number of times a node has been added.
        /// </summary>
        public uint NodeAdditionCount { get; private set; }

        /// <summary>
        ///     Gets the number of times a node has been modified.
        /// </summary>
        public uint NodeModificationCount { get; private set; }

        /// <summary>
        ///     Gets the number of times a node has been removed.
        /// </summary>
        public uint NodeRemovalCount { get; private set; }

        /// <summary>
        ///     Gets the total number of changes reported by the browser.
        /// </summary>
        public uint NodeChangeCount => NodeAdditionCount + NodeModificationCount + NodeRemovalCount;


        /// <summary>
        ///     Raised when the network changes.
        /// </summary>
        public event EventHandler NetworkChanged;

        /// <summary>
        ///     Raised when a node is added.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeAdded;

        /// <summary>
        ///     Raised when node information changes.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeModified;

        /// <summary>
        ///     Raised when a node is removed.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeRemoved;

        /// <summary>
        ///     Raised when a node's network status changes.
        /// </summary>
        public event EventHandler<NodeNetworkStatusEventArgs> NodeNetworkStatusChanged;

        /// <summary>
        ///     Returns the network status of a device.
        /// </summary>
        /// <param name="deviceName">
        ///     The name of the device to get the network
        ///     status for.
        /// </param>
        /// <returns>
        ///     The NodeNetworkStatus value reflecting whether
        ///     the device is currently online, offline or unknown.
        /// </returns>
        public NodeNetworkStatus GetDeviceNetworkStatus(string deviceName)
        {
            var device = DeviceExtensions.GetDevice(deviceName);
            // An unknown device name gives Unknown rather than an error.
            return device != null ? GetNetworkNodeNetworkStatus(device) : NodeNetworkStatus.Unknown;
        }

        /// <summary>
        ///     Returns the network status of a network node.
        /// </summary>
        /// <param name="networkNode">
        ///     The network node to get the network
        ///     status for.
        /// </param>
        /// <returns>
        ///     The NodeNetworkStatus value reflecting whether
        ///     the node is currently online, offline or unknown.
        /// </returns>
        public NodeNetworkStatus GetNetworkNodeNetworkStatus(NetworkNode networkNode)
        {
            // The map is shared with timer callbacks and the activity thread, so every read and
            // write takes this lock.
            lock (networkNodeStatusMap)
            {
                NodeStatusEntry nodeStatus;
                if (networkNodeStatusMap.TryGetValue(networkNode.NetworkNodeId, out nodeStatus))
                {
                    // The last raised status is returned, not the pending one, so callers see what
                    // subscribers have already been told.
                    return nodeStatus.NodeNetworkStatusRaised;
                }
            }

            return NodeNetworkStatus.Unknown;
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Starts network browsing.
        /// </summary>
        /// <param name="networkInterfaceIndices">
        ///     The network interfaces to browse on, or
        ///     null to browse on all network interfaces.
        /// </param>
        /// <returns>
        ///     True iff browsing was successfully started.
        /// </returns>
        public override bool Start(int[] networkInterfaceIndices)
        {
            // A second Start call still returns true, after tracing an error, because browsing is
            // already running.
            if (!hasStarted)
            {
                if (!base.Start(networkInterfaceIndices))
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to start browsing.");
                    return false;
                }

                if (browserActivityThreadCancellation.IsCancellationRequested)
                {
                    browserActivityThreadCancellation = new CancellationTokenSource();
                }

                // The flag is set before the thread starts, because PerformBrowserActivity loops
                // only while hasStarted is true.
                hasStarted = true;
                browserActivityThread = new Thread(PerformBrowserActivity)
                {
                    IsBackground = true, Name = "Browser Activity Thread", Priority = ThreadPriority.Normal
                };

                ThreadManager.Add(browserActivityThread);
                browserActivityThread.Start();

                Trace.TraceEvent(TraceEventType.Information, 0, "Started browsing.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Browsing already started.");
            }

            return true;
        }

        /// <summary>
        ///     Stops network browsing if it was previously started.
        /// </summary>
        /// <returns>
        ///     True iff browsing was successfully stopped.
        /// </returns>
        public override bool Stop()
        {
            if (hasStarted)
            {
                // The flag is cleared and the token cancelled so the activity thread leaves its
                // blocking wait and exits. The thread is not joined.
                hasStarted = false;
                browserActivityThreadCancellation.Cancel();
                browserActivityThread = null;

                // The local activity thread is already stopped even if base.Stop fails and false
                // is returned.
                if (!base.Stop())
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to stop browsing.");
                    return false;
                }

                Trace.TraceEvent(TraceEventType.Information, 0, "Stopped browsing.");
            }

            return true;
        }

        /// <summary>
        ///     Request that the network be Rediscovered.
        /// </summary>
        /// <remarks>
        ///     Forces devices to send updated information.
        /// </remarks>
        /// <param name="rediscoverRequest">
        ///     A RediscoverRequest indicating
        ///     which devices should be rediscovered, and what
        ///     information should be collected.
        /// </param>
        public void RequestRediscover(RediscoverRequest rediscoverRequest)
        {
            // Requests are only queued here. They run later in batches through IsDone, not on the
            // caller's thread.
            workActions.Enqueue(() =>
            {
                Rediscover(rediscoverRequest);
            });
        }

        /// <summary>
        ///     Request that certain nodes be restarted.
        /// </summary>
        /// <param name="restartRequest">
        ///     The RestartRequest specifying nodes to restart.
        /// </param>
        public void RequestRestart(RestartRequest restartRequest)
        {
            workActions.Enqueue(() =>
            {
                Restart(restartRequest);
            });
        }

        /// <summary>
        ///     Request that the specified devices be reconfirmed.
        /// </summary>
        /// <remarks>
        ///     Forces devices to resend their DNS full records, these are used to verify the name of a
        ///     device.  This helps to expedite the process of marking a device as online.
        /// </remarks>
        /// <param name="reconfirmRequest">A <see cref="ReconfirmRequest"/> indicating the devices to be reconfirmed.</param>
        private void RequestReconfirm(ReconfirmRequest reconfirmRequest)
        {
            workActions.Enqueue(() =>
            {
                Reconfirm(reconfirmRequest);
            });
        }

        /// <summary>
        /// Called during a domain change.
        /// </summary>
        public void HandleDomainChanging()
        {
            Trace.TraceInformation("Domain is changing - flagging all nodes as offline.");

            // Raise the offline events without holding a lock.
            List<NodeNetworkStatusEventArgs> eventArgsList = new List<NodeNetworkStatusEventArgs>();

            // Lock the node status map and flag all nodes as offline.
            lock (networkNodeStatusMap)
            {
                // Disable any timers.
                foreach (KeyValuePair<uint, NodeStatusEntry> nodeStatusEntry in networkNodeStatusMap)
                {
                    NodeStatusEntry nodeStatus = nodeStatusEntry.Value;

                    if (nodeStatus.DeferTimer != null)
                    {
                        nodeStatus.DeferTimer.Dispose();
                        nodeStatus.DeferTimer = null;
                    }

                    // NodeNetworkStatus and NodeNetworkStatusRaised are both set to Offline. An
                    // event is queued only for nodes whose last reported status was not already
                    // Offline, so no duplicates are raised.
                    if (nodeStatus.NodeNetworkStatus != NodeNetworkStatus.Offline ||
                        nodeStatus.NodeNetworkStatusRaised != NodeNetworkStatus.Offline)
                    {
                        nodeStatus.NodeNetworkStatus = NodeNetworkStatus.Offline;

                        if (nodeStatus.NodeNetworkStatusRaised != NodeNetworkStatus.Offline)
                        {
                            nodeStatus.NodeNetworkStatusRaised = NodeNetworkStatus.Offline;
                            eventArgsList.Add(new NodeNetworkStatusEventArgs(nodeStatus.NetworkNode,
                                NodeNetworkStatus.Offline));
                        }
                    }
                }
            }

            // Raise the events.
            foreach (NodeNetworkStatusEventArgs eventArgs in eventArgsList)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for node {0} {1}", eventArgs.NetworkNode,
                    eventArgs.NodeNetworkStatus);
                RaiseNodeNetworkStatusChangedEvent(eventArgs);
            }
        }

        #endregion

        /// <summary>
        ///     Called when the underlying network changes.
        /// </summary>
        protected override void OnNetworkChanged()
        {
            ++NetworkChangeCount;

            // Browse callbacks only count the event and queue it. The activity thread raises the
            // public events so that this callback thread is never blocked by subscribers.
            BrowserActivityQueue.Add(new BrowserActivity(BrowserEventType.NetworkChanged, null));
        }

        /// <summary>
        ///     Called when a node is added to the collection of browsed nodes.
        /// </summary>
        /// <param name="node">The node that is being added.</param>
        protected override void OnNodeAdded(NetworkNode node)
        {
            ++NodeAdditionCount;

            BrowserActivityQueue.Add(new BrowserActivity(BrowserEventType.NodeAdded, node));
        }

        /// <summary>
        ///     Called when a node is modified.
        /// </summary>
        /// <param name="node">The node that is modified.</param>
        protected override void OnNodeModified(NetworkNode node)
        {
            ++NodeModificationCount;

            BrowserActivityQueue.Add(new BrowserActivity(BrowserEventType.NodeModified, node));
        }

        /// <summary>
        ///     Called when a node is removed from the collection of browsed nodes.
        /// </summary>
        /// <param name="node">The node that is being removed.</param>
        protected override void OnNodeRemoved(NetworkNode node)
        {
            ++NodeRemovalCount;

            BrowserActivityQueue.Add(new BrowserActivity(BrowserEventType.NodeRemoved, node));
        }

        /// <summary>
        ///     Disposes of this object's resources.
        /// </summary>
        /// <param name="disposing">
        ///     True iff the object is being disposed, false iff
        ///     it is being finalized.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Teardown runs only when IsOnEventLoopThread returns true. Otherwise the browser is passed to
            // QueueDisposal and base.Dispose is not called here.
            if (DanteRuntime.IsOnEventLoopThread())
            {
                try
                {
                    if (disposing)
                    {
                        // Clear event handlers.
                        DanteAPI.DanteNetworkConnectionAvailableChanged -= OnDanteNetworkConnectionAvailableChanged;
                        NetworkChanged = null;
                        NodeAdded = null;
                        NodeModified = null;
                        NodeRemoved = null;

                        // Stop runs before the queue and token source are disposed, because the
                        // activity thread is using both.
                        Stop();

                        BrowserActivityQueue?.Dispose();

                        browserActivityThreadCancellation?.Dispose();

                        DanteRuntime.UnregisterHasWorkCallback(HasWork);
                        DanteRuntime.UnregisterWorkCallback(DanteRuntime.WorkCallbackId.BrowserTearDownTimeoutMilliseconds);
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                DanteRuntime.QueueDisposal(this);
            }
        }

        /// <summary>
        /// Called when has work.
        /// </summary>
        /// <returns>
        /// True if has work.
        /// </returns>
        private bool HasWork()
        {
            return !workActions.IsEmpty;
        }

        /// <summary>
        ///     Do work until there are no more work actions, or time has expired.
        /// </summary>
        /// <returns>
        ///     Always true.
        /// </returns>
        private bool IsDone(uint timeout)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            bool localCompletedAllWorkItems = true;
            uint loopCount = 0;

            // This drains the queued work actions until the queue is empty or the timeout has
            // passed. Remaining items stay queued for a later call. Returns true even when it
            // stops early.
            while (HasWork())
            {
                // Have we run for too long?
                if (stopwatch.ElapsedMilliseconds > timeout)
                {
                    // Yes. Exit and return - we'll do the remaining items after other activity.
                    localCompletedAllWorkItems = false;
                    Trace.TraceEvent(TraceEventType.Verbose, 0,
                        "ProcessQueuedWork - yielding after {0} requests in {1} ms", loopCount,
                        stopwatch.ElapsedMilliseconds);
                    break;
                }

                // A failed dequeue ends this pass rather than spinning.
                if (!workActions.TryDequeue(out Action asyncAction) || asyncAction == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Unable to dequeue work action.");
                    break;
                }

                // Each action is isolated, so one failing request does not stop the rest of the
                // batch.
                try
                {
                    asyncAction();
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, $"Failed to invoke work action with {ex}");
                }

                ++loopCount;
            }

            stopwatch.Stop();
            long elapsedTime = stopwatch.ElapsedMilliseconds;

            if (loopCount > 0)
            {
                // "C" means every queued item was completed; "A" means the pass stopped at the
                // timeout.
                Trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}",
                    loopCount, elapsedTime, localCompletedAllWorkItems ? "C" : "A");
            }

            return true;
        }

        /// <summary>
        ///     This method is executed by the browserActivityThread to handle processing active node
        ///     updates without blocking the browser callback thread.
        /// </summary>
        private void PerformBrowserActivity()
        {
            ThreadManager.Add((string)null);
            var token = browserActivityThreadCancellation.Token;
            try
            {
                // The outer loop restarts consumption after a caught exception, as long as
                // browsing is still started and the application is not shutting down.
                while (hasStarted && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    try
                    {
                        // This blocks until items arrive. Stop cancels the token, which makes the
                        // enumeration throw OperationCanceledException; that is caught below and
                        // the loop then ends.
                        foreach (var obj in BrowserActivityQueue.GetConsumingEnumerable(
                            token))
                        {
                            RaiseEvents(obj);
                        }
                    }
                    catch (OperationCanceledException) when (token.IsCancellationRequested)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "BrowserActivityThread encountered exception: {0}",
                            ex);
                        // Throw if this is not expected - we want tests to fail.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // The rethrow happens only when unhandled exceptions are configured to
                            // terminate the process. Otherwise the error is traced and consumption
                            // continues.
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Critical, 0, "BrowserActivityThread exiting with exception: {0}", ex);
                // Throw if this is not expected - we want tests to fail.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///     Raises the events for a queued browser activity.
        /// </summary>
        /// <param name="eventInfo">
        ///     A BrowserActivity object containing the event to
        ///     raise.
        /// </param>
        private void RaiseEvents(BrowserActivity eventInfo)
        {
            NetworkNode node = eventInfo.Node;
            BrowserEventType eventType = eventInfo.Event;
            switch (eventType)
            {
                case BrowserEventType.NodeAdded:
                    base.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeAdded: {node}");
                    NodeAdded?.Invoke(this, new NodeEventArgs(node));
                    // Subscribers see NodeAdded before any status event. The status event for a
                    // new node is raised immediately by RebuildNode.
                    RebuildNode(node, GetItemStatus(node));
                    break;

                case BrowserEventType.NodeModified:
                    base.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeModified: {node}");
                    NodeModified?.Invoke(this, new NodeEventArgs(node));
                    RebuildNode(node, GetItemStatus(node));
                    break;

                case BrowserEventType.NodeRemoved:
                    base.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeRemoved: {node}");
                    NodeRemoved?.Invoke(this, new NodeEventArgs(node));
                    // A removed node is treated as offline, or as Unknown when there is no network
                    // connection, and goes through the usual defer.
                    RebuildNode(node, GetNetworkStatusOffline());
                    break;

                case BrowserEventType.NetworkChanged:
                    base.Trace.TraceEvent(TraceEventType.Verbose, 0, "NetworkChanged");
                    NetworkChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case BrowserEventType.ReportDevicePingFailed:
                    base.Trace.TraceEvent(TraceEventType.Information, 0, $"PingFailed: {node}");
                    // Only reconfirm if the domain is one in which we intend to recieve mdns responses.
                    if (node is Device device && DanteAPI.DomainHandler.IsInUnmanagedDomain())
                    {
                        // Failed pings from routing can expedite the process of devices going offline.
                        RequestReconfirm(new ReconfirmRequest(device));
                    }

                    break;
            }
        }

        /// <summary>
        ///     Rebuild network node.
        /// </summary>
        /// <param name="node">The network node.</param>
        /// <param name="deviceStatus">The device status we determined.</param>
        /// <param name="maximumDeferMilliseconds">
        ///     The milliseconds to defer until confirming a device is
        ///     in the determined state.
        /// </param>
        private void RebuildNode(NetworkNode node,
            NodeNetworkStatus deviceStatus,
            int maximumDeferMilliseconds = DefaultMaximumBrowserTimeMilliseconds)
        {
            // The flag is set inside the lock and acted on after it, so the event is raised
            // without holding the map lock.
            bool raiseEvent = false;
            lock (networkNodeStatusMap)
            {
                NodeStatusEntry nodeStatus;
                // A node seen for the first time is recorded with its status already raised and no
                // timer, so its initial status is reported at once without deferral.
                if (!networkNodeStatusMap.TryGetValue(node.NetworkNodeId, out nodeStatus))
                {
                    // First time seeing this node.
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Initialising {0} network status with {1}", node,
                        deviceStatus);

                    nodeStatus = new NodeStatusEntry
                    {
                        NetworkNode = node,
                        NodeNetworkStatus = deviceStatus,
                        NodeNetworkStatusRaised = deviceStatus,
                        DeferTimer = null
                    };
                    networkNodeStatusMap.Add(node.NetworkNodeId, nodeStatus);
                    raiseEvent = true;
                }
                else if (deviceStatus != nodeStatus.NodeNetworkStatus)
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Updating {0} network status with {1}", node,
                        deviceStatus);

                    // Status has changed.
                    if (nodeStatus.DeferTimer != null)
                    {
                        nodeStatus.DeferTimer.Dispose();
                        nodeStatus.DeferTimer = null;
                    }

                    // Going offline waits for maximumDeferMilliseconds (15000 by default, or 60000
                    // after a connection change). Any other status waits only
                    // DefaultOnlineDeferMilliseconds (1000). A device is therefore reported online
                    // quickly but offline only after a longer grace period.
                    var timeToDefer = deviceStatus == NodeNetworkStatus.Offline
                        ? maximumDeferMilliseconds
                        : DefaultOnlineDeferMilliseconds;
                    // A one-shot timer: Timeout.Infinite disables repeats. The node id is passed
                    // as state so the callback looks up the current entry rather than holding on
                    // to a stale one.
                    nodeStatus.DeferTimer = new Timer(this.ApplyNetworkNodeStatusCallback, node.NetworkNodeId,
                        timeToDefer, Timeout.Infinite);
                    // Only the pending status changes here. NodeNetworkStatusRaised keeps the last
                    // reported value until the timer confirms the change.
                    nodeStatus.NodeNetworkStatus = deviceStatus;
                }
            }

            if (raiseEvent)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for {0} {1}", node, deviceStatus);
                RaiseNodeNetworkStatusChangedEvent(new NodeNetworkStatusEventArgs(node, deviceStatus));
            }
        }

        /// <summary>
        /// Timer callback that confirms a deferred status change. It runs on a thread-pool thread,
        /// so it takes the map lock. It raises the event only if the node is still mapped, its
        /// DeferTimer is still set, and the pending NodeNetworkStatus differs from
        /// NodeNetworkStatusRaised. A timer that RebuildNode or HandleDomainChanging has already
        /// replaced or cleared therefore finds DeferTimer null or no difference and does nothing.
        /// </summary>
        private void ApplyNetworkNodeStatusCallback(object state)
        {
            try
            {
                NetworkNode node = null;
                NodeNetworkStatus status = NodeNetworkStatus.Unknown;
                lock (networkNodeStatusMap)
                {
                    var networkNodeId = (uint)state;
                    // The DeferTimer null check drops a callback for a timer that
                    // HandleDomainChanging has already disposed and cleared.
                    if (networkNodeStatusMap.TryGetValue(networkNodeId, out var nodeStatus) &&
                        nodeStatus.DeferTimer != null)
                    {
                        nodeStatus.DeferTimer.Dispose();
                        nodeStatus.DeferTimer = null;

                        // A status can flip and flip back before the timer fires, for example
                        // Online to Offline to Online. In that case the pending and raised values
                        // match again and no event is raised.
                        if (nodeStatus.NodeNetworkStatusRaised != nodeStatus.NodeNetworkStatus)
                        {
                            node = nodeStatus.NetworkNode;
                            status = nodeStatus.NodeNetworkStatus;

                            nodeStatus.NodeNetworkStatusRaised = nodeStatus.NodeNetworkStatus;
                        }
                    }
                }

                // The event is raised outside the lock so that subscribers cannot deadlock against
                // the map or block other status updates.
                if (node != null)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for {0} {1}", node, status);
                    RaiseNodeNetworkStatusChangedEvent(new NodeNetworkStatusEventArgs(node, status));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, $"ApplyNetworkNodeStatusCallback failed with {ex}");
            }
        }

        /// <summary>
        ///     Gets current network status of a network node.
        /// </summary>
        /// <param name="node">The network node.</param>
        /// <returns>The network status.</returns>
        private NodeNetworkStatus GetItemStatus(NetworkNode node)
        {
            var deviceStatus = NodeNetworkStatus.Unknown;

            switch (node)
            {
                case Device device:
                    // Invalidated or lost-contact takes precedence over InContact. A device that
                    // is neither stays Unknown and triggers the warning below.
                    if (device.IsInvalidated || device.LostContact)
                    {
                        deviceStatus = GetNetworkStatusOffline();
                    }
                    else if (device.InContact)
                    {
                        deviceStatus = NodeNetworkStatus.Online;
                    }

                    break;
                case Sdp sdp:
                    deviceStatus = sdp.IsInvalidated ? GetNetworkStatusOffline() : NodeNetworkStatus.Online;

                    break;
            }

            if (deviceStatus == NodeNetworkStatus.Unknown)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Unable to determine network status for {0}", node);
            }

            return deviceStatus;
        }

        /// <summary>
        ///     This method determines whether a node should be given an Offline status, or Unknown.
        ///     We can only feasibly tell whether a node is offline while a network connection is
        ///     available, so we return Unknown otherwise.
        /// </summary>
        /// <returns>Unknown or Offline depending on whether a network connection is available.</returns>
        private NodeNetworkStatus GetNetworkStatusOffline()
        {
            // Without a network connection, absence proves nothing, so the status stays Unknown
            // instead of Offline.
            if (hasNetworkConnection == false)
            {
                return NodeNetworkStatus.Unknown;
            }

            return NodeNetworkStatus.Offline;
        }

        /// <summary>
        ///     Called when the connection state is changed.
        /// </summary>
        /// <param name="source">The event source.</param>
        /// <param name="e">
        ///     True if the connection has been made, false if it has
        ///     been lost.
        /// </param>
        private void OnDanteNetworkConnectionAvailableChanged(object source, BoolValueEventArgs e)
        {
            var connected = e.BoolValue;

            // Repeated notifications of the same connection state are ignored, so nodes are not
            // re-evaluated needlessly.
            if (hasNetworkConnection == connected)
            {
                return;
            }

            // This must be set before the loop below, because GetNetworkStatusOffline reads it to
            // choose between Offline and Unknown.
            hasNetworkConnection = connected;

            // RebuildNode takes the same lock again. This works because Monitor locks are
            // reentrant on the same thread. The longer 60000 ms defer stops a brief connection
            // loss from marking every device offline.
            lock (networkNodeStatusMap)
            {
                foreach (var node in networkNodeStatusMap.Values.Select(p => p.NetworkNode))
                {
                    RebuildNode(node, GetItemStatus(node), DefaultNetworkChangingDeferMilliseconds);
                }
            }
        }

        /// <summary>
        ///     Raises the NodeNetworkStatusChanged event.
        /// </summary>
        /// <param name="e">
        ///     A NodeNetworkStatusEventArgs containing information about
        ///     the status change.
        /// </param>
        private void RaiseNodeNetworkStatusChangedEvent(NodeNetworkStatusEventArgs e)
        {
            NodeNetworkStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// An immutable queue item pairing an event kind with its node. The node is null for
        /// NetworkChanged.
        /// </summary>
        private class BrowserActivity
        {
            private readonly BrowserEventType eventType;

            private readonly NetworkNode node;

            public BrowserActivity(BrowserEventType eventType, NetworkNode node)
            {
                this.eventType = eventType;
                this.node = node;
            }

            public BrowserEventType Event => eventType;

            public NetworkNode Node => node;
        }

        /// <summary>
        ///     Contains information about the network status of a node.
        /// </summary>
        private class NodeStatusEntry
        {
            #region Properties

            /// <summary>
            ///     Gets or sets the network node.
            /// </summary>
            public NetworkNode NetworkNode { get; set; }

            /// <summary>
            ///     Gets or sets whether the node is currently online or offline.
            /// </summary>
            public NodeNetworkStatus NodeNetworkStatus { get; set; }

            /// <summary>
            ///     In the event that the NodeNetworkStatus is not settled until a future point in time, this
            ///     timer will be run at that time.  For example, online is given a slight delay before
            ///     subscribers are notified, because we want to make sure a device is actually online before we say it is.
            ///     On the other hand, when a device goes offline, the timer waits longer so that we can verify that a
            ///     device is really unreachable before notifying subscribers.
            /// </summary>
            public Timer DeferTimer { get; set; }

            /// <summary>
            ///     Gets or sets whether the last known status has been raised as an event.
            /// </summary>
            public NodeNetworkStatus NodeNetworkStatusRaised { get; set; }

            #endregion
        }

#pragma warning disable SA1201 // Elements Should Appear In The Correct Order
        internal enum BrowserEventType
#pragma warning restore SA1201 // Elements Should Appear In The Correct Order
        {
            /// <summary>
            ///     Node added.
            /// </summary>
            NodeAdded,

            /// <summary>
            ///     Node modified.
            /// </summary>
            NodeModified,

            /// <summary>
            ///     Node removed.
            /// </summary>
            NodeRemoved,

            /// <summary>
            ///     The network changed.
            /// </summary>
            NetworkChanged,

            /// <summary>
            ///     Device ping failed.
            /// </summary>
            ReportDevicePingFailed
        }
    }
}
