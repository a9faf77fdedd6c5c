/*
 * Moves browser node events onto a worker thread. For node added and modified events from the
 * PrintEditor browser, index allocation and the AddWindow call on ExtractActivator run at once on
 * the raising thread. The per-environment handling for added, modified and removed nodes is
 * wrapped as a NetworkActivity and queued. The background thread attaches to the browser, drains
 * the queue in order and applies each activity to every environment whose node filters match. It
 * detaches once the queue loop ends. Stop or Dispose ends processing by cancelling the shared
 * token source.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace TempestDante
{
    /// <summary>
    /// Processes Browser network activity in a dedicated thread and forwards the activity to one or more instances of <see cref="TempestDanteEnvironment"/>.
    /// </summary>
    sealed class BrowserActivityProcessor : IDisposable
    {
        internal BrowserActivityProcessor(PackageToken browsingResources, TempestDanteEnvironment[] tempestDanteEnvironments, int[] allTempestDanteDeviceIds)
        {
            // Validate arguments.

            PriroraAssert.Assert(browsingResources != null, "browsingResources != null");
            PriroraAssert.Assert(tempestDanteEnvironments != null, "tempestDanteEnvironments != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(tempestDanteEnvironments, e => e != null), "tempestDanteEnvironments.All(e => e != null);");

            // Acquire references to arguments.

            this.browsingResources = browsingResources;
            this.tempestDanteEnvironments = tempestDanteEnvironments;
            this.allTempestDanteDeviceIds = allTempestDanteDeviceIds;
            // The thread is created here but not started, and as a background thread it does not
            // keep the process alive. The thread and the token source are each created once, so an
            // instance goes through a single Start/Stop cycle.
            this.thread = new Thread(NetworkActivityThreadCallback)
            {
                IsBackground = true,
                Name = "TempestDante.BrowserActivityProcessor.NetworkActivityThread"
            };
        }

        public bool Start()
        {
            if (this.isRunning)
            {
                return false;
            }
            ThreadManager.Add(this.thread);
            // isRunning must be true before thread.Start, or the worker's loop condition could
            // fail at once and the thread would detach and exit.
            this.isRunning = true;
            thread.Start();
            return true;
        }

        public bool Stop()
        {
            if (!this.isRunning)
            {
                return false;
            }
            // Cancelling the token wakes the worker even while it is blocked on an empty queue;
            // clearing isRunning alone would not.
            CancellationTokenSource.Cancel();
            this.isRunning = false;
            return true;
        }

        private void AttachToBrowser()
        {
            var browser = this.browsingResources.PrintEditor;
            browser.NodeAdded += this.OnNodeAdded;
            browser.NodeModified += this.OnNodeModified;
            browser.NodeRemoved += this.OnNodeRemoved;
            // The handlers are attached before Start so that events raised as soon as browsing
            // begins are handled.
            browser.Start(allTempestDanteDeviceIds);
        }

        private void DetachFromBrowser()
        {
            var browser = this.browsingResources.PrintEditor;
            browser.Stop();
            browser.NodeRemoved -= this.OnNodeRemoved;
            browser.NodeModified -= this.OnNodeModified;
            browser.NodeAdded -= this.OnNodeAdded;
        }

        private void NetworkActivityThreadCallback()
        {
            ThreadManager.Add();
            try
            {
                this.AttachToBrowser();
                try
                {
                    // The outer loop re-enters GetConsumingEnumerable if that ends without
                    // cancellation, which happens once adding is completed and the queue is empty.
                    while (this.isRunning && !LifetimeManagement.ApplicationIsShuttingDown)
                    {
                        // Cancellation makes this throw OperationCanceledException, which ends
                        // the loop quietly as a normal stop.
                        foreach (var activityInfo in this.networkActivityQueue.GetConsumingEnumerable(CancellationTokenSource.Token))
                        {
                            foreach (var tempestDanteDevice in tempestDanteEnvironments.MatchingNode(activityInfo.NodeSpecification))
                            {
                                activityInfo.Apply(tempestDanteDevice);
                            }
                        }
                    }
                }
                catch (OperationCanceledException) when (CancellationTokenSource.IsCancellationRequested)
                {
                    // Requested stop; nothing to report.
                }
                finally
                {
                    // Runs whether the loop ends by cancellation or by an exception, so once
                    // attached, the browser is stopped and its handlers are removed.
                    this.DetachFromBrowser();
                }
            }
            catch (Exception exception)
            {
                TRACE.TraceEvent(TraceEventType.Critical, 0, "NetworkActivityThreadCallback encountered exception: {0}", exception);
                // Other exceptions are logged as Critical and then either rethrown as unhandled on
                // this thread when UnhandledExceptionsTerminateProcess is set, or swallowed so
                // that only the worker thread stops.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        private void EnqueueNetworkActivity(NodeSpecification nodeSpecification, Action<TempestDanteEnvironment, NodeSpecification> action)
        {
            // After Dispose has called CompleteAdding, new events are dropped quietly.
            if (this.networkActivityQueue.IsAddingCompleted)
            {
                return;
            }
            try
            {
                // Add still throws InvalidOperationException if CompleteAdding runs between the
                // check above and this call; that race is logged as an error instead of
                // propagating to whoever raised the browser event.
                this.networkActivityQueue.Add(new NetworkActivity(nodeSpecification, action));
            }
            catch (InvalidOperationException exception)
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "Failed to enqueue network activity for processing: " + exception);
            }
        }

        /// <summary>
        /// Pairs a node with the environment-level action to run for it, so one queued item can be
        /// applied to each matching environment.
        /// </summary>
        sealed class NetworkActivity
        {
            public NodeSpecification NodeSpecification { get { return this.nodeSpecification; } }
            private Action<TempestDanteEnvironment, NodeSpecification> Action { get { return this.action; } }

            public void Apply(TempestDanteEnvironment tempestDanteDevice)
            {
                this.Action.Invoke(tempestDanteDevice, this.NodeSpecification);
            }

            public NetworkActivity(NodeSpecification nodeSpecification, Action<TempestDanteEnvironment, NodeSpecification> action)
            {
                this.nodeSpecification = nodeSpecification;
                this.action = action;
            }

            private readonly NodeSpecification nodeSpecification;
            private readonly Action<TempestDanteEnvironment, NodeSpecification> action;
        }

        private void AllocateDeviceIndex(DanteFacade.Browsing.Device device)
        {
            PriroraAssert.Assert(device != null);

            if (!device.IsDanteEnabled)
            {
                return;
            }
            var deviceId = device.SafelyGetDeviceId();
            if (deviceId == null)
            {
                return;
            }
            var indexAllocator = this.browsingResources.PublishXmlFile;
            var result = indexAllocator.AllocateIndexToDevice(deviceId);
            if (result != -1)
            {
                // The allocation is committed straight away whenever an index was granted, so no
                // reservation is left open by this path.
                indexAllocator.CommitAllocation(deviceId);
            }
        }

        private void OnNodeAdded(object sender, NodeEventArgs e)
        {
            var nodeSpecification = e.Node;
            PriroraAssert.Assert(nodeSpecification != null, "nodeSpecification != null");
            // Allocation and AddWindow run before queuing, so the device's index has already been
            // requested by the time the worker applies the activity.
            this.AllocateDeviceIndex(nodeSpecification.Device);
            this.browsingResources.ExtractActivator.AddWindow(nodeSpecification);
            this.EnqueueNetworkActivity(nodeSpecification, (device, node) => device.NetworkActivityHandler.ProcessNodeDetected(node));
        }

        private void OnNodeModified(object sender, NodeEventArgs e)
        {
            var nodeSpecification = e.Node;
            PriroraAssert.Assert(nodeSpecification != null, "nodeSpecification != null");
            this.AllocateDeviceIndex(nodeSpecification.Device);
            this.browsingResources.ExtractActivator.AddWindow(nodeSpecification);
            this.EnqueueNetworkActivity(nodeSpecification, (device, node) => device.NetworkActivityHandler.ProcessNodeModified(node));
        }

        private void OnNodeRemoved(object sender, NodeEventArgs e)
        {
            var nodeSpecification = e.Node;
            PriroraAssert.Assert(nodeSpecification != null, "nodeSpecification != null");
            // Removal only notifies the environments; no index is deallocated and AddWindow is not
            // called here.
            this.EnqueueNetworkActivity(nodeSpecification, (device, node) => device.NetworkActivityHandler.ProcessNodeRemoved(node));
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(Boolean disposing)
        {
            if (!disposing)
            {
                return;
            }
            // CompleteAdding comes first so nothing more can be queued; Stop then cancels the
            // worker even if items remain in the queue.
            this.networkActivityQueue.CompleteAdding();
            this.Stop();
        }

        private static readonly SeverityTraceSource TRACE = new SeverityTraceSource("TempestDante.BrowserActivityProcessor", SourceLevels.Information);
        private readonly PackageToken browsingResources;
        private readonly TempestDanteEnvironment[] tempestDanteEnvironments;
        private readonly int[] allTempestDanteDeviceIds;
        private readonly Thread thread;
        /// <summary>
        /// Marked volatile because Start and Stop write it on one thread while the worker reads it
        /// in its loop condition.
        /// </summary>
        private volatile bool isRunning;
        private readonly BlockingCollection<NetworkActivity> networkActivityQueue = new BlockingCollection<NetworkActivity>(new ConcurrentQueue<NetworkActivity>());
        private readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();
    }
}
