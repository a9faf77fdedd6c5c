using System.Collections.Generic;
using System.Diagnostics;
using AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Registry of every control and function group, by id. Groups register themselves when they are
    /// constructed; assignments of function groups to control groups go through here, and the
    /// resulting control to function assignments are queued on the group content assigner thread.
    /// </summary>
    public class GroupManager : Singleton<GroupManager>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GroupManager");

        /// <summary>
        /// The one lock guarding the content of all groups.
        /// </summary>
        public static readonly object GroupContentLock = new object();

        private readonly Dictionary<ControlGroupId, ControlGroup> controlGroups = new Dictionary<ControlGroupId, ControlGroup>();
        private readonly Dictionary<FunctionGroupId, FunctionGroup> functionGroups = new Dictionary<FunctionGroupId, FunctionGroup>();
        private readonly GroupContentAssigner groupContentAssigner = new GroupContentAssigner();
        private CmdLevel groupCmdLevel;

        /// <summary>
        /// Queues the control to function assignments made by the groups.
        /// </summary>
        internal GroupContentAssigner GroupContentAssigner => groupContentAssigner;

        /// <summary>
        /// The command level the group diagnostics are added to.
        /// </summary>
        public CmdLevel GroupCmdLevel
        {
            get
            {
                lock (GroupContentLock)
                {
                    return groupCmdLevel ?? (groupCmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("GROUPs", "Control and function group diagnostics"));
                }
            }
        }

        public void AddControlGroup(ControlGroup controlGroup)
        {
            lock (GroupContentLock)
            {
                if (controlGroups.ContainsKey(controlGroup.Id))
                    trace.TraceEvent(TraceEventType.Error, 0, "ControlGroup {0} already exists, the new one is not registered", controlGroup.Id);
                else
                    controlGroups.Add(controlGroup.Id, controlGroup);
            }
        }

        public void AddFunctionGroup(FunctionGroup functionGroup)
        {
            lock (GroupContentLock)
            {
                if (functionGroups.ContainsKey(functionGroup.Id))
                    trace.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} already exists, the new one is not registered", functionGroup.Id);
                else
                    functionGroups.Add(functionGroup.Id, functionGroup);
            }
        }

        /// <returns>The group, or null when none has that id.</returns>
        public ControlGroup FindControlGroup(ControlGroupId controlGroupId)
        {
            lock (GroupContentLock)
            {
                controlGroups.TryGetValue(controlGroupId, out var group);
                return group;
            }
        }

        /// <returns>The group, or null when none has that id.</returns>
        public FunctionGroup FindFunctionGroup(FunctionGroupId functionGroupId)
        {
            lock (GroupContentLock)
            {
                functionGroups.TryGetValue(functionGroupId, out var group);
                return group;
            }
        }

        public IReadOnlyDictionary<ControlGroupId, ControlGroup> GetControlGroupDictionary()
        {
            lock (GroupContentLock)
                return new Dictionary<ControlGroupId, ControlGroup>(controlGroups);
        }

        public IReadOnlyDictionary<FunctionGroupId, FunctionGroup> GetFunctionGroupDictionary()
        {
            lock (GroupContentLock)
                return new Dictionary<FunctionGroupId, FunctionGroup>(functionGroups);
        }

        /// <summary>
        /// Assigns a function group to a control group: the function group's functions go to the
        /// controls and its contained groups to the contained control groups.
        /// </summary>
        public void Assign(ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            lock (GroupContentLock)
                controlGroup.AssignFunctionGroup(functionGroup);
        }
    }
}
