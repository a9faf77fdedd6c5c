/*
 * Groups network function ids and child groups so they can be assigned as a unit to a
 * ControlGroup. Each own function goes to the control at the same position, and each child group
 * goes to the child control group at the same position. Children are first collected as pending
 * entries, by id or by reference, and resolved once, on first need, into a fixed array. After that
 * no child can be added, but named swap points can replace a child and push the change to every
 * attached control group. Functions can be added only while no control group is attached, and
 * shared state is guarded by GroupManager.GroupContentLock.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Subclasses can override MapFunctionId to change the ids sent to controls without changing
    /// the stored list.
    /// </summary>
    [PublicAPI]
    public class FunctionGroup
    {
        /// <summary>
        /// Queued for every control when the blank group is applied, in place of a function from
        /// the list.
        /// </summary>
        private static readonly NetworkFunctionId noFunctionId = new NetworkFunctionId("No Function", AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.Here);
        public static readonly FunctionGroupId BlankFunctionGroupId = new FunctionGroupId("BlankFunctionGroup", AssignerRegularity.NotSet, 0, 0);

        private readonly FunctionGroupId id;
        /// <summary>
        /// The group's own functions in control order; each id is interned as it is added.
        /// </summary>
        private readonly List<NetworkFunctionId> functionIds = new List<NetworkFunctionId>();

        /// <summary>
        /// This is the front of the pipe that may be assigned to just before to assignment.
        /// In the end state usually, but not always exists as the containedGroups
        /// </summary>
        private List<PendingGroup> pendingGroups = new List<PendingGroup>();

        /// <summary>
        /// Filled from pendingGroups in the same order, so swap point indices recorded at add time
        /// stay valid. An entry is null when its group could not be found.
        /// </summary>
        private FunctionGroup[] containedGroups; // This is the back of the pipe, created after pendingGroups and then cleared
        /// <summary>
        /// Control groups this group is attached to; while the list is non-empty, AddFunction
        /// refuses new functions.
        /// </summary>
        private readonly List<ControlGroup> controlGroups = new List<ControlGroup>();

        /// <summary>
        /// Maps a swap point name to the child's index in pendingGroups and containedGroups; null
        /// until the first swap point is added.
        /// </summary>
        private Dictionary<string, int> swapPoints; // Swap points

        // For FunctionGroups containing FunctionGroups
        public FunctionGroup(FunctionGroupId functionGroupId)
        {
            id = functionGroupId;
            // Every new group registers itself with the GroupManager, including the shared blank
            // group.
            Singleton<GroupManager>.Instance.AddFunctionGroup(this);
        }

        public FunctionGroup(string name, AssignerRegularity regularity, int regular, int index) : this(new FunctionGroupId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// Static fields initialise in textual order, so BlankFunctionGroupId above is already set
        /// when this shared blank instance is built. IsBlank compares against this exact reference.
        /// </summary>
        private static readonly FunctionGroup blankFunctionGroup = new FunctionGroup(BlankFunctionGroupId);
        public FunctionGroupId Id => id;

        public int NumFunctions => functionIds.Count;
        public int NumFunctionGroups
        {
            get
            {
                lock (GroupManager.GroupContentLock)
                {
                    // Before resolution the count comes from the pending list, and afterwards from
                    // the resolved array; both have the same length.
                    return containedGroups == null ? pendingGroups.Count : containedGroups.Length;
                }
            }
        }

        public IEnumerable<FunctionGroupId> GetContainedFunctionGroupIds()
        {
            // Ids come from the resolved array when it exists, where a missing child yields null.
            // Otherwise they come from the pending entries, preferring a held group's Id over the
            // stored id. The sequence is lazy and reads the fields when enumerated.
            if (NumFunctionGroups == 0)
            {
                return Enumerable.Empty<FunctionGroupId>();
            }

            if (containedGroups != null)
            {
                return containedGroups.Select(group => group?.Id);
            }

            return pendingGroups.Select(pending => pending.Group != null ? pending.Group.Id : pending.GroupId);
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("FunctionGroup");

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public string GetSwapPointKeyForIndex(int index)
        {
            if (swapPoints != null)
            {
                foreach (KeyValuePair<string, int> entry in swapPoints.Where(aspect => aspect.Value == index))
                {
                    return entry.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a read only version of the dictionary that says which function is assigned to swap point.
        /// </summary>
        public Dictionary<string, int> GetSwapPoints()
        {
            // Returns the stored dictionary itself, which is null if no swap point was ever added.
            return swapPoints;
        }

        /// <summary>
        /// Gets the local Functions
        /// </summary>
        /// <returns>A copy of this group content's functions</returns>
        public IEnumerable<NetworkFunctionId> GetFunctionIds()
        {
            // The ids pass lazily through MapFunctionId, so a subclass mapping is applied at
            // enumeration time.
            return GetMappedFunctionIds();
        }

        /// <summary>
        /// Gets the ControlGroups this FunctionGroup was last assigned to.
        /// </summary>
        /// <returns>A read only list of control groups</returns>
        public IEnumerable<ControlGroup> GetControlGroups()
        {
            // The live list, not a copy.
            return controlGroups;
        }


        public FunctionGroup AddFunction(string functionName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerFunctionLocation location = AssignerFunctionLocation.Here)
        {
            // Any of regularity, regular or index left null is taken from this group's own Id;
            // location defaults to Here.
            return AddFunction(new NetworkFunctionId(functionName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index, location));
        }

        // returns this to allow chaining
        public FunctionGroup AddFunction(NetworkFunctionId functionId)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Functions can be added only while no control group is attached. Otherwise the
                // call logs an error and changes nothing.
                if (controlGroups.Count <= 0)
                {
                    functionIds.Add(NetworkFunctionId.Intern(functionId));
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add {0} to group {1} as group already assigned", functionId, Id);
                }
            }
            return this;
        }

        public FunctionGroup AddFunction(FunctionId functionId)
        {
            AddFunction(new NetworkFunctionId(functionId, AssignerFunctionLocation.Here));
            return this;
        }

        /// <summary>
        /// A child as given to AddContainedGroup: either an id to be looked up at resolution, or
        /// the group itself, which wins if both are set.
        /// </summary>
        private class PendingGroup
        {
            public FunctionGroupId GroupId;
            public FunctionGroup Group;
        }

        public FunctionGroup AddFunctionGroup(string functionGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, string swapPoint = null)
        {
            // Missing regularity, regular and index default to this group's own Id values.
            return AddFunctionGroup(new FunctionGroupId(functionGroupName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index), swapPoint);
        }

        // returns this to allow chaining
        public FunctionGroup AddFunctionGroup(FunctionGroupId functionGroupId, string swapPoint = null)
        {
            AddContainedGroup(functionGroupId, null, swapPoint);
            return this;
        }

        // returns this to allow chaining
        public FunctionGroup AddFunctionGroup(FunctionGroup functionGroup, string swapPoint = null)
        {
            AddContainedGroup(null, functionGroup, swapPoint);
            return this;
        }

        // returns this to allow chaining
        public FunctionGroup AddBlankFunctionGroup(string swapPoint = null)
        {
            // Adds the shared blank group as a child; assigning it blanks every control and child
            // control group it meets.
            AddContainedGroup(null, blankFunctionGroup, swapPoint);
            return this;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        private void AddContainedGroup(FunctionGroupId groupId, FunctionGroup group, string swapPoint)
        {
            lock (GroupManager.GroupContentLock)
            {
                // ResolveContainedGroups sets pendingGroups to null, so children can be added only
                // before the first resolution.
                if (pendingGroups == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add group {0} to group {1} as it has already been processed.", groupId, Id);
                    return;
                }

                pendingGroups.Add(new PendingGroup
                {
                    GroupId = groupId,
                    Group = group
                });

                if (swapPoint != null)
                {
                    swapPoints = swapPoints ?? new Dictionary<string, int>();
                    // The swap point records the child's position; for example, the third child
                    // added gets index 2.
                    int functionIndex = pendingGroups.Count - 1;
                    try
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate name. The earlier
                        // index is kept, and the child stays added but without this swap point.
                        swapPoints.Add(swapPoint, functionIndex);
                    }
                    catch (ArgumentException)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to add swap point {0} to FunctionGroup {1} as it's a duplicate.", swapPoint, Id);
                    }
                }
            }
        }

        private IEnumerable<NetworkFunctionId> GetMappedFunctionIds()
        {
            return functionIds.Select(MapFunctionId);
        }

        private static bool IsBlank(FunctionGroup group)
        {
            // Blankness is decided by reference to the single shared instance, not by Id.
            return ReferenceEquals(group, blankFunctionGroup);
        }

        private bool IsBlank()
        {
            return IsBlank(this);
        }

        internal void AttachControlGroup(ControlGroup controlGroup)
        {
            // The attachment is recorded under the lock, then functions and children are pushed to
            // the control group outside it.
            lock (GroupManager.GroupContentLock)
            {
                controlGroups.Add(controlGroup);
            }
            ApplyToControlGroup(controlGroup);
        }


        internal void DetachControlGroup(ControlGroup controlGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Only forgets the control group; no assignment is undone here.
                controlGroups.Remove(controlGroup);
            }
        }


        internal void ApplyFunctionsToControlGroup(ControlGroup controlGroup)
        {
            bool addToAll = IsBlank();

            // Functions pair with controls by position, so the counts must match. The blank group
            // skips this check because it sends noFunctionId to every control.
            if (NumFunctions != controlGroup.NumControls && !addToAll)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} has {1} Function(s), ControlGroup {2} needs {3}", Id, NumFunctions, controlGroup.Id, controlGroup.NumControls);
            }
            else if (!controlGroup.DisconnectedFromControls)
            {
                var controlIds = controlGroup.GetControlIdList();
                // Mapped ids are materialised once so each index can be read directly. For
                // example, functions [a,b,c] with controls [x,dummy,z] queue a to x and c to z.
                var mappedFunctionIds = !addToAll ? GetMappedFunctionIds().ToArray() : null;
                for (int i = 0; i < controlIds.Count; i++)
                {
                    var controlId = controlIds[i];
                    // Controls for which IsDummyControl returns true are skipped. Their index still
                    // advances, so pairing with functions is not shifted.
                    if (ControlGroup.IsDummyControl(controlId))
                    {
                        continue;
                    }

                    // Assignments are queued with the GroupContentAssigner rather than applied
                    // here.
                    Singleton<GroupManager>.Instance.GroupContentAssigner.QueueAssignment(controlId, addToAll ? noFunctionId : mappedFunctionIds[i]);
                }
            }
        }

        private void AssignContainedGroups(ControlGroup controlGroup)
        {
            // Children must be resolved first, because NumFunctionGroups then counts the resolved
            // array.
            EnsureContainedGroupsResolved();

            bool addToAll = IsBlank();

            if (NumFunctionGroups != controlGroup.NumControlGroups && !addToAll)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} has {1} group(s), ControlGroup {2} needs {3}", Id, NumFunctionGroups, controlGroup.Id, controlGroup.NumControlGroups);
            }
            else
            {
                var containedControlGroups = controlGroup.GetContainedGroups();
                // The blank group recursively blanks every child control group, whatever their
                // number.
                if (addToAll)
                {
                    foreach (ControlGroup containedControlGroup in containedControlGroups)
                    {
                        Singleton<GroupManager>.Instance.Assign(containedControlGroup, blankFunctionGroup);
                    }
                }
                else
                {
                    // Pairs children by position; the counts were just checked equal, so Zip drops
                    // nothing.
                    var groupPairs = containedControlGroups.Zip(containedGroups, (containedControlGroup, containedFunctionGroup) => new { containedControlGroup, containedFunctionGroup });
                    bool missingControlGroup = false;
                    bool missingFunctionGroup = false;
                    foreach (var groupPair in groupPairs)
                    {
                        // A null on either side is skipped and remembered, so one summary error is
                        // logged after every valid pair has been assigned.
                        if (groupPair.containedControlGroup == null)
                        {
                            missingControlGroup = true;
                            continue;
                        }

                        if (groupPair.containedFunctionGroup == null)
                        {
                            missingFunctionGroup = true;
                            continue;
                        }

                        Singleton<GroupManager>.Instance.Assign(groupPair.containedControlGroup, groupPair.containedFunctionGroup);
                    }

                    if (missingControlGroup | missingFunctionGroup)
                    {
                        // This is reached only when at least one flag is set, so the final
                        // "Function" branch means only a function group was missing.
                        traceSource.TraceEvent(TraceEventType.Error, 0,
                            "Missing {0} Group(s) whilst assigning {1} to {2}",
                            missingControlGroup ? missingFunctionGroup ? "Function and Control" : "Control" : "Function", Id, controlGroup.Id);
                    }
                }
            }
        }

        private void ApplyToControlGroup(ControlGroup controlGroup)
        {
            // Own functions go first, then children.
            ApplyFunctionsToControlGroup(controlGroup);
            AssignContainedGroups(controlGroup);
        }

        private void AssignContainedGroupsToAllControlGroups()
        {
            foreach (ControlGroup controlGroup in controlGroups)
            {
                AssignContainedGroups(controlGroup);
            }
        }

        protected void ApplyContainedFunctionsToAllControlGroups()
        {
            foreach (ControlGroup controlGroup in controlGroups)
            {
                ApplyFunctionsToControlGroup(controlGroup);
            }
        }

        /// <summary>
        /// Replaces the child at a named swap point and reassigns children for every attached
        /// control group. An unknown swap point name is logged and changes nothing.
        /// </summary>
        public void Swap(string swapPoint, FunctionGroup newContainedGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                if (swapPoints == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} doesn't contain any SwapPoints, so failed to find SwapPoint \"{1}\"", Id, swapPoint);
                    return;
                }

                if (!swapPoints.TryGetValue(swapPoint, out var index))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Swap failed to find SwapPoint \"{0}\" in FunctionGroup {1}", swapPoint, Id);
                    return;
                }

                // A null group is logged but still stored. AssignContainedGroups then skips that
                // slot and reports a missing Function group.
                if (newContainedGroup == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Swapping NULL into SwapPoint \"{0}\" of group {1}", swapPoint, Id);
                }

                // Forcing resolution here also ends the pending phase. The swap point index stays
                // valid in the array because both keep the add order.
                EnsureContainedGroupsResolved();
                // Swapping in the group already at that slot returns early, so no control group is
                // reassigned.
                if (ReferenceEquals(containedGroups[index], newContainedGroup))
                {
                    return;
                }

                containedGroups[index] = newContainedGroup;

                // keep the control groups up to date
                AssignContainedGroupsToAllControlGroups();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void Swap(string swapPoint, FunctionGroupId newContainedGroupId)
        {
            // A failed lookup is logged and null is passed on, so the overload above logs again
            // and stores null.
            var newFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(newContainedGroupId);
            if (newFunctionGroup == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Swap failed to find specified FunctionGroup: {0}", newContainedGroupId);
            }
            Swap(swapPoint, newFunctionGroup);
        }


        /// <summary>
        /// Every stored id passes through here before it is queued or returned, and ShowContents
        /// compares against it. The base version returns the id unchanged.
        /// </summary>
        protected virtual NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
        {
            return functionIdFromGroup;
        }

        private void ResolveContainedGroups()
        {
            lock (GroupManager.GroupContentLock)
            {
                // The pendingGroups check inside the lock turns a second caller into a no-op once
                // another thread has already resolved.
                if (pendingGroups != null)
                {
                    int length = pendingGroups.Count;
                    containedGroups = new FunctionGroup[length];
                    for (int i = 0; i < length; i++)
                    {
                        PendingGroup item = pendingGroups[i];
                        // A directly held group is used as is. Otherwise the id is looked up now,
                        // so the target only has to exist by first resolution, not when it was
                        // added.
                        FunctionGroup functionGroup = item.Group ?? Singleton<GroupManager>.Instance.FindFunctionGroup(item.GroupId);
                        if (functionGroup == null)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", item.GroupId);
                        }

                        // Unfound groups stay as null so later indices, and the swap points
                        // pointing at them, are not shifted.
                        containedGroups[i] = functionGroup;
                    }

                    // Clearing the pending list switches NumFunctionGroups and
                    // GetContainedFunctionGroupIds to the array and makes AddContainedGroup refuse
                    // further children.
                    pendingGroups = null;
                }
            }
        }

        private void EnsureContainedGroupsResolved()
        {
            // Checked without the lock; ResolveContainedGroups rechecks under it.
            if (containedGroups == null)
            {
                ResolveContainedGroups();
            }
        }


        protected internal virtual void ShowInfo()
        {
            // The base version prints only the runtime type.
            Console.WriteLine("FunctionGroup Type: {0}", GetType());
        }


        internal void ShowAssignment()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Currently assigned to ControlGroup(s):");

                if (controlGroups.Any() == false)
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (ControlGroup controlGroup in controlGroups)
                    {
                        Console.WriteLine(" {0}", controlGroup.Id);
                    }
                }
            }
        }

        internal void ShowContents()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Functions:");

                if (functionIds.Any() == false)
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (NetworkFunctionId networkFunctionId in functionIds)
                    {
                        Console.WriteLine(" {0}", networkFunctionId);
                        // The mapped id is printed only when MapFunctionId changes it.
                        if (!networkFunctionId.Equals(MapFunctionId(networkFunctionId)))
                        {
                            Console.WriteLine("  (mapped to {0})", MapFunctionId(networkFunctionId));
                        }
                    }
                }

                Console.WriteLine();
                Console.WriteLine("Contains Function Groups:");

                // Printing contents resolves the children, so after this call no more child groups
                // can be added.
                EnsureContainedGroupsResolved();

                if (containedGroups.Any() == false)
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    for (int i = 0; i < containedGroups.Length; i++)
                    {
                        FunctionGroup functionGroup = containedGroups[i];
                        string swapStr = string.Empty;
                        if (swapPoints != null)
                        {
                            // Adds the name of a swap point that targets this slot, if there is
                            // one.
                            if (swapPoints.Any(aspect => aspect.Value == i))
                            {
                                var aspectValue = swapPoints.First(aspect => aspect.Value == i);
                                swapStr = " (SwapPoint \"" + aspectValue.Key + "\")";
                            }
                        }

                        // A null slot prints as MISSING.
                        Console.WriteLine(" {0}{1}", functionGroup?.Id != null ? functionGroup.Id.ToString() : "MISSING", swapStr);
                    }
                }
            }
        }

        internal void ShowSwapPoints()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Swap Points:");
                if (swapPoints == null || swapPoints.Any() == false)
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    // Resolution happens here only when swap points exist; each line shows the
                    // child currently in that slot.
                    EnsureContainedGroupsResolved();
                    foreach (KeyValuePair<string, int> swapInfo in swapPoints)
                    {
                        Console.WriteLine(" \"{0}\", pos {1}, currently {2}", swapInfo.Key, swapInfo.Value, containedGroups[swapInfo.Value]);
                    }
                }
            }
        }

        public override string ToString()
        {
            // base.ToString() supplies the type name, so the result reads as the type name, then "
            // ID: ", then the Id.
            var sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }
    }
}
