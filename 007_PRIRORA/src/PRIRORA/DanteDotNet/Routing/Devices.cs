using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using DanteFacade;
using PRIRORA.Severity;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// An implementation of DanteFacade.Routing.Devices.
    /// Requests to devices are queued and submitted on the runtime's cycle, with a limit on the
    /// number of outstanding DAPI requests. Cancellation work is queued separately and executed before
    /// any new requests are submitted.
    /// </summary>
    public sealed class Devices : DanteFacade.Routing.Devices
    {
        // Trace source shared with the DanteFacade routing layer
        static readonly SeverityTraceSource TraceSource;

        // Maximum number of outstanding DAPI requests
        const uint MaxParallelDapiRequests = 8;

        // Refresh statistics
        long refreshMaxMs;
        uint refreshMaxCount;
        long refreshTotalMs;
        uint refreshTotalCount;
        uint refreshCancellationTotal;

        // Cancel work statistics
        long cancelMaxMs;
        uint cancelMaxCount;
        long cancelTotalMs;
        uint cancelTotalCount;

        // Request work statistics
        long workMaxMs;
        uint workMaxCount;
        long workTotalMs;
        uint workTotalCount;

        // Cumulative queue counts
        uint workQueuedTotal;
        uint resubmitQueuedTotal;
        uint cancelQueuedTotal;

        // Longest run of a whole runtime cycle
        long maxCycleMs;

        // For capturing device creation events.
        public static EventHandler<RoutingDeviceEventArgs> DeviceCreated;

        // For capturing device destruction events.
        public static EventHandler<RoutingDeviceEventArgs> DeviceDestroyed;

        // Queue counts at the time they were last logged
        int lastLoggedCancelCount;
        int lastLoggedWorkCount;

        /// <summary>
        /// The trace source is handed to the base routing layer once per process, before any
        /// instance is created.
        /// </summary>
        static Devices()
        {
            TraceSource = new SeverityTraceSource("Routing.Devices", SourceLevels.Information);
            DanteFacade.Routing.Devices.SetTrace(TraceSource);
        }
        
        // Lookup from all networked Dante devices to our representation
        readonly Dictionary<uint, DeviceEntry> deviceLookup
             = new Dictionary<uint, DeviceEntry>();

        // Having a list for contained works in order to be able to remove specific work items.
        // This allows removal of unwanted work when a device resource becomes invalid.
        readonly List<WorkItem> workList = new List<WorkItem>();
        readonly object workLock = new object();

        // Action queue for cancellation requests, executed before any new request work.
        readonly ConcurrentQueue<Action> cancelQueue = new ConcurrentQueue<Action>(); 


        /// <summary>
        /// Constructs a new Routing.Devices instance.
        /// </summary>
        /// <param name="dapiEnvironment">The DAPI environment passed to the base class</param>
        /// <param name="danteRuntime">To register for work on the runtime's cycle</param>
        public Devices(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime)
            : base(dapiEnvironment, MaxParallelDapiRequests)
        {
            // Register with runtime for continuation cycles
            danteRuntime.RegisterWorkCallback(DanteRuntime.WorkCallbackId.namesToken, SubmitPendingWork);

            // Register WorkIsAvailable with runtime for continuations
            danteRuntime.RegisterHasWorkCallback(WorkIsAvailable);
        }


        /// <summary>
        /// Subscribes to browser events for nodes being added, modified, removed or changing network status.
        /// </summary>
        public void Initialise()
        {
            // Register our DanteAPI event handlers.
            DanteAPI.Browser.NodeAdded += NodeAdded;
            DanteAPI.Browser.NodeModified += NodeModified;
            DanteAPI.Browser.NodeRemoved += NodeRemoved;
            DanteAPI.Browser.NodeNetworkStatusChanged += NodeNetworkStatusChanged;
        }

        
        /// <summary>
        /// Enqueues work that will wait until it can be executed as a non-blocking call.
        /// </summary>
        /// <param name="requestWork">
        /// An Action that initiates a DanteFacade request.
        /// It should return quickly once the DanteFacade request has been issued.</param>
        /// <param name="deviceResourceId">The device the work belongs to, if any</param>
        /// <param name="flushRuntime">True if the runtime should be flushed after this work</param>
        /// <remarks>
        /// Allows the client view not to wait while a request is made and a reply received from a Dante device.
        /// The WorkIsAvailable delegate is used to communicate with runtime,
        /// which invokes SubmitPendingWork on its continuation cycle.
        /// </remarks>
        public void EnqueueRequestWork(Action requestWork, nint deviceResourceId = default(nint), bool flushRuntime = false)
        {
            lock (workLock)
            {
                workList.Add(new WorkItem(deviceResourceId, requestWork, flushRuntime));
            }

            // These counters and the Count in the trace below are read outside workLock, so with
            // concurrent callers they are approximate statistics only.
            workQueuedTotal++;
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                $"EnqueueRequestWork for ID {deviceResourceId}. Work list count: {workList.Count}. Flush: {flushRuntime}");
        }


        /// <summary>
        /// Enqueues work that will wait until it can be executed as a non-blocking call.
        /// A resubmitted work item is inserted after the last resubmitted item (before any new
        /// work) to ensure timeouts or other request maintenance don't get unnecessarily
        /// long-winded.
        /// </summary>
        /// <remarks>
        /// The private list type WorkItem has an element IsResubmission,
        /// which can be set only by this call not EnqueueRequestWork.
        /// </remarks>
        /// <param name="requestWork">
        /// An Action that initiates a DanteFacade request.
        /// It should return quickly once the DanteFacade request has been issued.</param>
        /// <param name="deviceResourceId">The device the work belongs to, if any</param>
        public void ResubmitRequestWork(Action requestWork, nint deviceResourceId = default(nint))
        {
            lock (workLock)
            {
                // find the last resubmitted item.
                // We want consistent interleaving of resubmited and new work, so that the
                // DAPI requests due to timeouts or other maintenance for the previous work
                // happen before any subsequent work.
                int previousTryIndex = workList.FindLastIndex(thisWork => thisWork.IsResubmission) + 1;
                workList.Insert(previousTryIndex, new WorkItem(deviceResourceId, requestWork, false, true));
            }

            resubmitQueuedTotal++;
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                $"ResubmitRequestWork for ID {deviceResourceId}. Work list count: {workList.Count}.");
        }

        /// <summary>
        /// Enqueues cancellation work that will wait until it can be executed as a non-blocking call.
        /// </summary>
        /// <param name="cancelWork">The cancellation action</param>
        /// <remarks>
        /// This method has no deviceResourceId because cancellation work is always
        /// i) for a device that is already explicitly closed, so no resource to worry about, or
        /// ii) for a request within a working device, so prior calls to RemoveWorkForDevice will have
        /// removed them from the queue if they are still there.
        /// </remarks>
        public void EnqueueCancelWork(Action cancelWork)
        {
            cancelQueue.Enqueue(cancelWork);
            cancelQueuedTotal++;
        }

        
        /// <summary>
        /// Removes pending work queued for the given device.
        /// </summary>
        /// <param name="deviceResourceId">
        /// Resource id for device from handle
        /// </param>
        /// <param name="debugName">
        /// Device name for logging
        /// </param>
        /// <remarks>Locks workLock</remarks>
        public void RemoveWorkForDevice(IntPtr deviceResourceId, string debugName)
        {
            // A zero id marks work with no device, so removing by zero would wipe all of the
            // device-less work; it is refused instead.
            if (deviceResourceId == IntPtr.Zero)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Must have a valid deviceResource to cancel device work.");
                return;
            }
            
            List<WorkItem> removedItems;
            
            lock (workLock)
            {
                // Matches are copied to a separate list first, because removing items from
                // workList while enumerating the Where query would invalidate the enumeration.
                removedItems = new List<WorkItem>(workList.Where(thisWork => thisWork.DeviceResourceId == deviceResourceId));
                
                foreach (var thisItem in removedItems)
                {
                    workList.Remove(thisItem);
                }
            }
            
            if (removedItems.Count > 0)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"RemoveWorkForDevice for {debugName} ({deviceResourceId}) removed {removedItems.Count} items.");
            }
        }
        
        
        /// <summary>
        /// Tells the runtime whether there's work to be done 
        /// </summary>
        /// <returns>
        /// True if there are pending requests or queued work
        /// </returns>
        /// <remarks>
        /// Locks workLock
        /// </remarks>
        public bool WorkIsAvailable()
        {
            lock (workLock)
            {
                // Outstanding DAPI requests count as work too, so the runtime keeps cycling and
                // timed-out requests get refreshed even when both queues are empty.
                return PendingRequestCount > 0 || !cancelQueue.IsEmpty || workList.Count > 0;
            }
        }

        
        /// <summary>
        /// Called by the runtime on each cycle. Refreshes timed-out requests, then submits
        /// cancel work and request work within the time limit.
        /// </summary>
        /// <param name="timeLimitMs">
        /// The time allowed for this call in ms
        /// </param>
        /// <returns>
        /// False if a work item asked for the runtime to be flushed
        /// </returns>
        bool SubmitPendingWork(uint timeLimitMs)
        {
            // Captured before any work runs so the trace shows how many requests were already
            // outstanding when this cycle began, not the count after new work is submitted.
            uint initialPendingRequests = PendingRequestCount;
            if (initialPendingRequests > 0)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitPendingRequests: DAPI pending request count {0}", initialPendingRequests);
            }
            
            Stopwatch stopWatch = Stopwatch.StartNew();
            
            // Check all created devices in case any have timed-out pending requests
            RefreshTimedOutRequests(timeLimitMs);
            
            // Submit any new or re-submitted requests we can
            SubmitCancelWork(timeLimitMs - stopWatch.ElapsedMilliseconds);
            bool runtimeQueueChanged = SubmitRequestWork(timeLimitMs - stopWatch.ElapsedMilliseconds);
            
            stopWatch.Stop();
            long thisRunTime = stopWatch.ElapsedMilliseconds;
            maxCycleMs = Math.Max(thisRunTime, maxCycleMs);
            
            // return false if a work item asked for the runtime to be flushed
            return !runtimeQueueChanged;
        }
        
        
        /// <summary>
        /// Lets each open routing device deal with requests that have timed out.
        /// </summary>
        /// <param name="timeLimitMs">
        /// The time limit
        /// </param>
        void RefreshTimedOutRequests(long timeLimitMs)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            uint totalCancellations = 0;
            uint processedDevices = 0;
            
            foreach (var device in RoutingDevice.GetAllOpenRoutingDevices())
            {
                // The time check comes before each device, so at least one device is refreshed
                // even when the limit is zero or negative. Devices after the break wait for a
                // later cycle.
                if (stopWatch.ElapsedMilliseconds > timeLimitMs)
                {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                        "RefreshTimedOutRequests - yielding after {0} items in {1} ms", processedDevices, stopWatch.ElapsedMilliseconds);
                    
                    break;
                }
                
                uint thisDeviceCancellations;
                bool didTimeRun = device.RefreshTimedOutRequests(out thisDeviceCancellations);
                
                totalCancellations += thisDeviceCancellations;

                // Only devices that report a refresh actually ran are counted in the refresh
                // statistics, but cancellations are summed for every device visited.
                if (didTimeRun)
                {
                    processedDevices++;
                }
            }
            
            stopWatch.Stop();
            long thisTotalTime = stopWatch.ElapsedMilliseconds;
            refreshMaxMs = Math.Max(thisTotalTime, refreshMaxMs);
            refreshMaxCount = Math.Max(processedDevices, refreshMaxCount);
            refreshTotalMs += thisTotalTime;
            refreshTotalCount += processedDevices;
            refreshCancellationTotal += totalCancellations;
        }
        
        
        /// <summary>
        /// Processes cancellation requests (e.g. request timeout cancellation or device destructor cleanup).
        /// </summary>
        /// <param name="timeLimitMs">Call timeslot</param>
        void SubmitCancelWork(long timeLimitMs)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            // The queue count is logged only when it differs from the last logged value, so idle
            // cycles don't flood the trace.
            if (cancelQueue.Count != lastLoggedCancelCount)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "SubmitCancelWork started. {0} items currently queued. Timeout {1} ms.", cancelQueue.Count, timeLimitMs);
                lastLoggedCancelCount = cancelQueue.Count;
            }

            // This stays true when the queue is drained and turns false only when the time slice
            // runs out; the summary trace shows it as "C" (complete) or "A".
            bool cancelWorkLimitReached = true;
            uint itemsProcessed = 0;
            
            while (!cancelQueue.IsEmpty)
            {
                if (stopWatch.ElapsedMilliseconds > timeLimitMs)
                {
                    cancelWorkLimitReached = false;
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                        "SubmitCancelWork - yielding after {0} items in {1} ms", itemsProcessed, stopWatch.ElapsedMilliseconds);
                    break;
                }

                Action cancelWork;
                // The only dequeuer is this runtime loop, so after the IsEmpty check the dequeue
                // is expected to succeed.
                cancelQueue.TryDequeue(out cancelWork);
                try
                {
                    cancelWork(); // call it
                }
                catch (Exception e)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"Failed to invoke cancel work with {e}");
                }
                itemsProcessed++;
            }
            
            stopWatch.Stop();
            
            long thisTotalTime = stopWatch.ElapsedMilliseconds;
            
            if (itemsProcessed > 0)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "SubmitCancelWork complete. {0,2} requests in {1,3} ms {2}", itemsProcessed, thisTotalTime, cancelWorkLimitReached ? "C" : "A");
            }
            
            cancelMaxMs = Math.Max(thisTotalTime, cancelMaxMs);
            cancelMaxCount = Math.Max(itemsProcessed, cancelMaxCount);
            cancelTotalMs += thisTotalTime;
            cancelTotalCount += itemsProcessed;
        }




        /// <summary>
        /// Processes work requests and submits them to DAPI while under the threshold for maximum outstanding DanteFacade requests
        /// and while less than timeLimitMs ms have passed since entering this method.
        /// </summary>
        /// <param name="timeLimitMs">time allowed for this call in ms</param>
        /// <returns>True if the last work item asked for the runtime to be flushed</returns>
        bool SubmitRequestWork(long timeLimitMs)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            if (WorkListCount != lastLoggedWorkCount)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "SubmitRequestWork started. {0} items currently queued. Timeout {1} ms.", WorkListCount, timeLimitMs);
                lastLoggedWorkCount = WorkListCount;
            }
            
            bool workRequestsFlushRuntime = false;
            uint itemsProcessed = 0;

            // At most MaxParallelDapiRequests (8) requests may be outstanding, so once 8 are
            // pending the remaining work waits for a later cycle even when time is left.
            while (PendingRequestCount < MaxParallelDapiRequests && !WorkListIsEmpty)
            {
                if (stopWatch.ElapsedMilliseconds > timeLimitMs)
                {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                        "SubmitRequestWork - yielding after {0} requests in {1} ms", 
                        itemsProcessed, stopWatch.ElapsedMilliseconds);
                    break;
                }
                
                Action workRequest;
                // The emptiness check above and this dequeue take the lock separately, so another
                // thread may empty the list in between; a null action then means nothing was left
                // to dequeue.
                DequeueWork(out workRequest, out workRequestsFlushRuntime);
                
                // This ends the loop without counting an item, because no work was taken from the
                // list.
                if (workRequest == null) // essentially asking if we have anything to do
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "SubmitRequestWork got null work action.");
                    break;
                }
                
                if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - next item : {0} {1}", workRequest.Target, workRequest.Method);
                }

                try
                {
                    workRequest(); // call it
                    
                    // Stopping right after a flush item leaves the rest of the list for a later
                    // cycle, so the runtime can flush before more work is submitted. If the work
                    // throws, the flush flag is still returned as true even though the loop goes
                    // on.
                    if (workRequestsFlushRuntime)
                    {
                        if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - flushing runtime work after : {0} {1}", workRequest.Target, workRequest.Method);
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"Failed to invoke work with {e}");
                }

                itemsProcessed++;
            }
            
            stopWatch.Stop();
            
            long thisTotalTime = stopWatch.ElapsedMilliseconds;
            
            workMaxMs = Math.Max(thisTotalTime, workMaxMs);
            workMaxCount = Math.Max(itemsProcessed, workMaxCount);
            workTotalMs += thisTotalTime;
            workTotalCount += itemsProcessed;
            
            if (itemsProcessed > 0)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "SubmitRequestWork complete. {0,2} requests in {1,3} ms.", itemsProcessed, thisTotalTime);
            }
            
            return workRequestsFlushRuntime;
        }
        
        
        /// <summary>
        /// Determines if the list of pending work is empty.
        /// </summary>
        bool WorkListIsEmpty
        {
            get
            {
                lock (workLock)
                {
                    return !workList.Any();
                }
            }
        }

        
        /// <summary>
        /// For creating debug output
        /// </summary>
        int WorkListCount
        {
            get
            {
                lock (workLock)
                {
                    return workList.Count;
                }
            }
        }
  
        
        /// <summary>
        /// Extracts the next work item data to be serviced.
        /// Locks workLock.
        /// </summary>
        /// <param name="workRequest">
        /// The next item of work.
        /// </param>
        /// <param name="runtimeFlush">
        /// True if runtime should be flushed after servicing this request.
        /// </param>
        void DequeueWork(out Action workRequest, out bool runtimeFlush)
        {
            workRequest = null;
            runtimeFlush = false;
            
            lock (workLock)
            {
                if (workList.Any())
                {
                    var nextItem = workList[0];
                    workRequest = nextItem.WorkRequest;
                    workList.RemoveAt(0);
                    runtimeFlush = nextItem.RuntimeFlush;
                }
            }
        }

        
        /// <summary>
        /// Logging of device request stats
        /// </summary>
        public void DisplayStats()
        {
            Console.WriteLine("            max ms    max count  total ms   total count   average ms");
            Console.WriteLine($"work      :   {workMaxMs,4}          {workMaxCount,3}  {workTotalMs,8}" +
                              $"      {workTotalCount,8}          {(workTotalCount > 0 ? workTotalMs / workTotalCount : 0),3}");
            Console.WriteLine($"refresh   :   {refreshMaxMs,4}          {refreshMaxCount,3}  {refreshTotalMs,8}" +
                              $"      {refreshTotalCount,8}          {(refreshTotalCount > 0 ? refreshTotalMs / refreshTotalCount : 0),3}");
            Console.WriteLine($"cancel    :   {cancelMaxMs,4}          {cancelMaxCount,3}  {cancelTotalMs,8}" +
                              $"      {cancelTotalCount,8}          {(cancelTotalCount > 0 ? cancelTotalMs / cancelTotalCount : 0),3}");
            Console.WriteLine($"work     cumulative total queued : {workQueuedTotal,6}. Currently queued :    {workList.Count,3}");
            Console.WriteLine($"resubmit cumulative total queued : {resubmitQueuedTotal,6}.");
            Console.WriteLine($"cancel   cumulative total queued : {cancelQueuedTotal,6}. Currently queued :    {cancelQueue.Count,3}");
            Console.WriteLine($"DAPI pending count               : {PendingRequestCount,6}. Request limit    :    {MaxParallelDapiRequests,3}");
            Console.WriteLine($"refresh cancellations            : {refreshCancellationTotal,6}");
        }
 

        /// <summary>
        /// Creates an internal device and asynchronously requests that DAPI opens it.
        /// </summary>
        /// <param name="deviceName">Network name of device</param>
        /// <returns>New RoutingDevice instance</returns>
        public RoutingDevice OpenRemoteDevice(string deviceName)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Opening remote routing device with name {0}", deviceName);

            RoutingDevice routingDevice = new RoutingDevice(this);

            // The lambda captures routingDevice, so the completion callback receives the same
            // instance that is returned to the caller.
            OpenRemoteRequest request = new OpenRemoteRequest(deviceName, DanteAPI.DomainHandler.IsInManagedDomain())
            {
                Callback = response => OpenRemoteDeviceCompleted(routingDevice, response)
            };

            routingDevice.RequestOpenRemote(request);

            return routingDevice;
        }

        
        /// <summary>
        /// Creates an internal device for this host's own Dante device and opens it.
        /// </summary>
        /// <returns>The open RoutingDevice, or null when the host has no Dante device to open</returns>
        public RoutingDevice OpenLocalDevice()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Opening local routing device");

            RoutingDevice routingDevice = new RoutingDevice(this);
            if (routingDevice.OpenLocal())
            {
                return routingDevice;
            }

            routingDevice.Dispose();
            return null;
        }

        /// <summary>
        /// Callback for the open remote request. On success, applies the device's network status
        /// on a worker thread and raises DeviceCreated.
        /// </summary>
        /// <param name="device">A DanteDotNet.Routing.RoutingDevice</param>
        /// <param name="request">DanteFacade OpenRemoteRequest</param>
        void OpenRemoteDeviceCompleted(RoutingDevice device, OpenRemoteRequest request)
        {
            if (request.WasSuccessful)
            {
                // Applying network status and raising DeviceCreated happen off the callback
                // thread. Exceptions from either are logged, not thrown, because no caller is
                // there to observe them.
                Task.Run(() =>
                {
                    try
                    {
                        device.ApplyNetworkStatus(DanteAPI.Browser.GetDeviceNetworkStatus(request.Name));
                        DeviceCreated?.Invoke(this, new RoutingDeviceEventArgs(device));
                    }
                    catch (Exception e)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to initialise new routing device with {0}", e);
                    }
                });
            }
        }


        // Browser event invoked when a node is added
        void NodeAdded(object sender, NodeEventArgs e)
        {
            // not interested unless it's a device
            if (e.Node is DanteFacade.Browsing.Device)
            {
                var dapiDevice = (DanteFacade.Browsing.Device)e.Node;
                
                // Returns Dante device representation or null if has never been added
                var routingDevice = FindRoutingDevice(dapiDevice.NetworkNodeId);
                
                // create one if we hadn't already
                if (routingDevice == null)
                {
                    routingDevice = CreateRoutingDevice(dapiDevice);
                }
                
                if (routingDevice != null)
                {
                    routingDevice.HandleBrowsingEvent(Browser.BrowserEventType.NodeAdded, dapiDevice);
                }
            }
        }

        void NodeModified(object sender, NodeEventArgs e)
        {
            if (e.Node is DanteFacade.Browsing.Device)
            {
                var dapiDevice = (DanteFacade.Browsing.Device)e.Node;
                
                var routingDevice = FindRoutingDevice(dapiDevice.NetworkNodeId);
                // A modify event can arrive for a node that was skipped when it was added, for
                // example because it was not yet in contact, so creation is tried here as well.
                if (routingDevice == null)
                {
                    routingDevice = CreateRoutingDevice(dapiDevice);
                }
                
                if (routingDevice != null)
                {
                    routingDevice.HandleBrowsingEvent(Browser.BrowserEventType.NodeModified, dapiDevice);
                }
            }
        }

        void NodeRemoved(object sender, NodeEventArgs e)
        {
            if (e.Node is DanteFacade.Browsing.Device)
            {
                var dapiDevice = (DanteFacade.Browsing.Device)e.Node;
                
                var routingDevice = FindRoutingDevice(dapiDevice.NetworkNodeId);
                if (routingDevice != null)
                {
                    routingDevice.HandleBrowsingEvent(Browser.BrowserEventType.NodeRemoved, dapiDevice);
                }
            }
        }

        void NodeNetworkStatusChanged(object sender, NodeNetworkStatusEventArgs e)
        {
            // Network status is applied only to devices already in the lookup; nodes that were
            // never opened are ignored.
            var routingDevice = FindRoutingDevice(e.NetworkNode.NetworkNodeId);
            if (routingDevice != null)
            {
                routingDevice.ApplyNetworkStatus(e.NodeNetworkStatus);
            }
        }


        /// <summary>
        /// Used by browser events to find Dante representations.
        /// </summary>
        /// <param name="networkNodeId">device network node indentifier</param>
        /// <returns>Dante representation of found device or null</returns>
        RoutingDevice FindRoutingDevice(uint networkNodeId)
        {
            lock (deviceLookup)
            {
                if (deviceLookup.TryGetValue(networkNodeId, out var entry))
                {
                    return entry.RoutingDevice;
                }
            }
            
            return null;
        }

        /// <summary>
        /// This is for when we don't already have a Dante representation.
        /// </summary>
        /// <param name="device">We'll use this device to create a Dante representation and add it to our lookup table.</param>
        /// <returns>The newly created Dante representation, or null if couldn't be created</returns>
        RoutingDevice CreateRoutingDevice(DanteFacade.Browsing.Device device)
        {
            RoutingDevice routingDevice = null;
            
            // check if it's reasonable to open a remote device
            if (device.IsDanteEnabled && device.InContact && device.SafelyGetDeviceId() != null)
            {
                routingDevice = OpenRemoteDevice(device.Name);
                
                // We manage hooking it into the lookup table
                if (routingDevice != null)
                {
                    var entry = new DeviceEntry(routingDevice);
                    
                    lock (deviceLookup)
                    {
                        // Dictionary.Add throws on a duplicate key. That happens if two events for
                        // the same node both pass the null lookup before either one adds its
                        // entry, since the lookup and the add take the lock separately.
                        deviceLookup.Add(device.NetworkNodeId, entry);
                    }
                }
            }
            
            return routingDevice; // returns null if conditions aren't met for opening a remote device.
        }

        
        /// <summary>
        /// Disposes of this instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">Dispose of managed resources explicitly</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (DanteAPI.DanteRuntime.IsOnEventLoopThread())
            {
                base.Dispose(canDisposeManagedResources);
            }
            else
            {
                DanteAPI.DanteRuntime.QueueDisposal(this);
            }
        }
    
        /// <summary>
        /// Entry in the lookup of devices by network node id
        /// </summary>
        class DeviceEntry
        {
            readonly RoutingDevice routingDevice;

            // ctor
            public DeviceEntry(RoutingDevice routingDevice)
            {
                this.routingDevice = routingDevice;
            }

            
            // accessor
            public RoutingDevice RoutingDevice
            {
                get { return routingDevice; }
            }
        }

        /// <summary>
        /// Each member of this list is a queued device API request, e.g. GetDeviceCapabilities,
        /// so we can use the runtime loop to limit the number of outstanding requests
        /// </summary>
        struct WorkItem
        {
            readonly Action workRequest;

            // If DeviceResourceId is zero, we don't have a device to associate the work with.
            readonly IntPtr deviceResourceId;

            // If request stated to flush the runtime.
            readonly bool runtimeFlush;

            // True if the request has been resubmitted.
            readonly bool isResubmission;

            // Ctor
            internal WorkItem(IntPtr deviceResourceId, Action workRequest, bool runtimeFlush = false, bool isResubmission = false)
            {
                this.deviceResourceId = deviceResourceId;
                this.workRequest = workRequest;
                this.runtimeFlush = runtimeFlush;
                this.isResubmission = isResubmission;
            }

            
            // accessors
            internal Action WorkRequest
            {
                get { return workRequest; }
            }
            internal IntPtr DeviceResourceId
            {
                get { return deviceResourceId; }
            }
            internal bool RuntimeFlush
            {
                get { return runtimeFlush; }
            }
            internal bool IsResubmission
            {
                get { return isResubmission; }
            }
        }
    }
}
