/*
 * Process-wide service that builds two group trees, one of control groups and one of function
 * groups, and answers queued requests about them. Callers add work items through Edit, ListToolbox
 * and JoinTextFile. A background thread started by CopyBitmap takes them off a FIFO queue, and the
 * items call back into OrderDialog, ResolveCommand or BatchBuildOutline. Each tree is built once,
 * on the first root request, with node guids taken from one shared counter. Results and progress
 * leave only through the dataList and childHandler events, so a caller sees nothing unless it has
 * subscribed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Options;
using PRIRORA.AssignerGroups;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    internal class PluginSettings : Singleton<PluginSettings>
    {
        #region Fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupDebugger");
        /// <summary>
        /// Null until the first root request for this tree builds it. It is assigned only behind a
        /// null check, so the tree is not rebuilt and later changes to the groups do not show up in
        /// it.
        /// </summary>
        private DockingPaneManager controlGroupRoot;
        private DockingPaneManager functionGroupRoot;
        /// <summary>
        /// Last guid issued. It starts at 0, so the first guid is 1, and guids are unique across
        /// both trees.
        /// </summary>
        private int lastGuid;
        /// <summary>
        /// Unbounded FIFO queue. The request methods add to it from any thread, and the worker
        /// thread blocks on it until items arrive.
        /// </summary>
        private readonly BlockingCollection<DeviceHelper> workQueue = new BlockingCollection<DeviceHelper>(new ConcurrentQueue<DeviceHelper>());

        #endregion

        /// <summary>
        /// Builds the control group tree once. The root takes the next guid, then each top-level
        /// group name becomes one child. Ids that share a name are grouped: a lone id becomes a
        /// StreamTree, several become a DialogLayout. The next name is taken in the hash set's
        /// enumeration order, so children are not sorted.
        /// </summary>
        internal void BatchBuildProcess()
        {
            if (this.controlGroupRoot != null)
                return;
 
            RaiseStatus("Initialising ControlGroup tree...");
            this.controlGroupRoot = new DockingPaneManager(OrderVector());

            var remainingIds = new HashSet<PRIRORA.NetworkTypes.ControlGroupId>(GetRootControlGroupIds());

            int totalCount = remainingIds.Count;
            int remainingCount = totalCount;
            while (remainingCount > 0)
            {
                // Progress before this name is removed. With 3 names in total and 1 left, 2/3*100
                // = 66.67; adding 0.5 and truncating gives 67%. An empty set never enters the
                // loop, so totalCount is not 0 here.
                double percentage = (double)(totalCount - remainingCount) / (double)totalCount * 100.0;
                RaiseStatus($"Creating ControlGroup tree ({(int)(percentage + 0.5)}%)...");
                string groupName = remainingIds.First().Name;
                var matchingIds = remainingIds.Where(id => id.Name == groupName).ToList();
                // Each pass removes every id with this name, so the set shrinks and the loop ends.
                remainingIds.RemoveWhere(id => id.Name == groupName);
                if (matchingIds.Count == 1)
                {
                    this.controlGroupRoot.AddPlugin(new StreamTree(OrderVector(), matchingIds[0]));
                }
                else
                {
                    this.controlGroupRoot.AddPlugin(new DialogLayout(OrderVector(), matchingIds));
                }
                remainingCount = remainingIds.Count;
            }
            RaiseStatus("Idle");
        }

        /// <summary>
        /// Starts from every group's id and drops each id that some group lists as contained, which
        /// leaves only the groups no other group contains. If A contains B and B contains C, only A
        /// is returned. Groups that contain each other in a loop all drop out.
        /// </summary>
        private static IEnumerable<PRIRORA.NetworkTypes.ControlGroupId> GetRootControlGroupIds()
        {
            var groups = Singleton<GroupManager>.Instance.GetControlGroupDictionary();
            var rootIds = new HashSet<PRIRORA.NetworkTypes.ControlGroupId>(groups.Values.Select(group => group.Id));
            foreach (var cgData in groups.Values)
            {
                foreach (var containedCgId in cgData.GetContainedControlGroupIds())
                {
                    rootIds.Remove(containedCgId);
                }
            }
            return rootIds;
        }

        /// <summary>
        /// Same build as the control tree, but for function groups. A lone id per name becomes a
        /// MenuItemTree and several become a PluginService, each taking the next guid.
        /// </summary>
        internal void DetachMemory()
        {
            if (this.functionGroupRoot != null)
                return;

            RaiseStatus("Initialising FunctionGroup tree...");
            this.functionGroupRoot = new DockingPaneManager(OrderVector());

            var remainingIds = new HashSet<PRIRORA.NetworkTypes.FunctionGroupId>(GetRootFunctionGroupIds());

            int totalCount = remainingIds.Count;
            int remainingCount = totalCount;
            while (remainingCount > 0)
            {
                double percentage = (double)(totalCount - remainingCount) / (double)totalCount * 100.0;
                RaiseStatus($"Creating FunctionGroup tree ({(int)(percentage + 0.5)}%)...");
                string groupName = remainingIds.First().Name;
                var matchingIds = remainingIds.Where(id => id.Name == groupName).ToList();
                remainingIds.RemoveWhere(id => id.Name == groupName);
                if (matchingIds.Count == 1)
                {
                    this.functionGroupRoot.AddPlugin(new MenuItemTree(OrderVector(), matchingIds[0], string.Empty));
                }
                else
                {
                    this.functionGroupRoot.AddPlugin(new PluginService(OrderVector(), matchingIds));
                }
                remainingCount = remainingIds.Count;
            }
            RaiseStatus("Idle");
        }

        private static IEnumerable<PRIRORA.NetworkTypes.FunctionGroupId> GetRootFunctionGroupIds()
        {
            var groups = Singleton<GroupManager>.Instance.GetFunctionGroupDictionary();
            var rootIds = new HashSet<PRIRORA.NetworkTypes.FunctionGroupId>(groups.Values.Select(group => group.Id));
            foreach (var fgData in groups.Values)
            {
                foreach (var containedFgId in fgData.GetContainedFunctionGroupIds())
                {
                    rootIds.Remove(containedFgId);
                }
            }
            return rootIds;
        }

        #region Properties

        public static bool ReduceAction => Options.Options.HasGroupDebugging;

        #endregion

        #region Events

        /// <summary>
        /// Status text such as progress percentages and "Idle". It is raised synchronously on the
        /// thread doing the work.
        /// </summary>
        public event EventHandler<string> childHandler;
        public event EventHandler<GroupTreeNodeData> dataList;

        #endregion

        /// <summary>
        /// Queues a root request and returns at once. The request runs only when the worker thread
        /// started by CopyBitmap takes it.
        /// </summary>
        public void Edit(RootNodeType rootNodeType)
        {
            Enqueue(new MemoryStack(rootNodeType));
        }

        public void ListToolbox(RootNodeType rootNodeType, int nodeGuid)
        {
            Enqueue(new OutlineScope(rootNodeType, nodeGuid));
        }

        public void JoinTextFile(RootNodeType rootNodeType, int nodeGuid)
        {
            Enqueue(new PackageStream(rootNodeType, nodeGuid));
        }

        /// <summary>
        /// Starts a new consumer thread on each call. Requests queued before the first call wait in
        /// the queue.
        /// </summary>
        public void CopyBitmap()
        {
            StartWorker();
        }

        /// <summary>
        /// Builds the tree on the first request, then reports only the root's guid and type.
        /// Clients fetch children later by that guid. An unknown type is traced as an error and
        /// reports nothing.
        /// </summary>
        internal void OrderDialog(RootNodeType rootNodeType)
        {
            switch (rootNodeType)
            {
                case RootNodeType.Control:
                    if (this.controlGroupRoot == null)
                    {
                        BatchBuildProcess();
                    }

                    if (this.controlGroupRoot != null)
                    {
                        RaiseNodeData(new GtRootNodeData(this.controlGroupRoot.Guid, rootNodeType));
                    }
                    break;
                case RootNodeType.Function:
                    if (functionGroupRoot == null)
                    {
                        DetachMemory();
                    }
                    if (functionGroupRoot != null)
                    {
                        RaiseNodeData(new GtRootNodeData(functionGroupRoot.Guid, rootNodeType));
                    }
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown root node type {0}", rootNodeType);
                    break;
            }
        }

        /// <summary>
        /// Looks up the guid in the chosen tree and reports summaries of that node's direct
        /// children. It does not build a tree, so an unbuilt tree or an unknown type gives only the
        /// two status messages. A missing node is traced as an error.
        /// </summary>
        internal void ResolveCommand(RootNodeType rootNodeType, int nodeGuid)
        {
            RaiseStatus("Finding children...");
            DockingPaneManager root = null;
            switch (rootNodeType)
            {
                case RootNodeType.Control:
                    root = this.controlGroupRoot;
                    break;
                case RootNodeType.Function:
                    root = this.functionGroupRoot;
                    break;
            }

            if (root != null)
            {
                var node = root.OrderMethod(nodeGuid);
                if (node != null)
                {
                    var children = node.IncreaseToolbar();
                    if (children != null)
                    {
                        RaiseNodeData(children);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Couldn't get child data from node with guid {0}", nodeGuid);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Couldn't find node with guid {0}", nodeGuid);
                }
            }
            RaiseStatus("Idle");
        }

        /// <summary>
        /// Works like ResolveCommand, but reports the node's detailed data wrapped in
        /// GtNodeDetailedData together with the tree type.
        /// </summary>
        internal void BatchBuildOutline(RootNodeType rootNodeType, int nodeGuid)
        {
            RaiseStatus("Finding detailed data...");
            DockingPaneManager root = null;
            switch (rootNodeType)
            {
                case RootNodeType.Control:
                    root = this.controlGroupRoot;
                    break;
                case RootNodeType.Function:
                    root = this.functionGroupRoot;
                    break;
            }

            if (root != null)
            {
                var node = root.OrderMethod(nodeGuid);
                if (node != null)
                {
                    var detailedData = node.DisposeTreeNode();
                    if (detailedData != null)
                    {
                        RaiseNodeData(new GtNodeDetailedData(rootNodeType, detailedData));
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Couldn't get detailed data from node with guid {0}", nodeGuid);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Couldn't find node with guid {0}", nodeGuid);
                }
            }
            RaiseStatus("Idle");
        }

        private void RaiseStatus(string status)
        {
            childHandler?.Invoke(this, status);
        }

        private void RaiseNodeData(GroupTreeNodeData nodeData)
        {
            dataList?.Invoke(this, nodeData);
        }

        /// <summary>
        /// Called in build order, so a tree's root always gets a smaller guid than its children.
        /// </summary>
        internal int OrderVector()
        {
            return ++lastGuid;
        }

        void StartWorker()
        {
            StartWorkQueueThread();
        }

        private void StartWorkQueueThread()
        {
            var thread = new Thread(ProcessWorkQueue) { IsBackground = true, Name = "Group Debugger Work Queue Thread", Priority = ThreadPriority.Normal };
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Consumer loop for the work queue. It runs each item in arrival order on this thread.
        /// </summary>
        private void ProcessWorkQueue()
        {
            ThreadManager.Add();
            // Infinite Loop, needs to be background thread so that it doesn't prevent the process from closing
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    // This enumeration keeps blocking for new items, so the shutdown check is
                    // evaluated again only after an exception ends it.
                    foreach (var device in workQueue.GetConsumingEnumerable())
                    {
                        device.AddWindow();
                    }
                }
                catch (Exception ex)
                {
                    // A failing item is logged. Unless the process is set to terminate on
                    // unhandled exceptions, the outer loop then resumes consuming with the next
                    // item.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Error handling worker {0}", ex);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
            PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
        }

        private void Enqueue(DeviceHelper workItem)
        {
            this.workQueue.Add(workItem);
        }
    }
}
