/*
 * Models a named group of network controls that can also contain other control groups, and links
 * it to at most one FunctionGroup. Every new group hands itself to the GroupManager singleton.
 * Nested groups are first recorded as pending entries, holding either an id or an instance. The
 * first operation that needs them resolves them once into a fixed array, and after that no more
 * can be added. Controls can be added only while no function group is assigned. ApplyNoFunction
 * detaches the group, queues a "No Function" assignment for every real control, and repeats this
 * through the nested groups. The methods that read or change links and flags run under
 * GroupManager.GroupContentLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
   public class ControlGroup
   {
      private static readonly SeverityTraceSource log = new SeverityTraceSource("ControlGroup");
      public ControlGroup(ControlGroupId controlGroupId, AssignerControlLocation defaultLocation = AssignerControlLocation.Here)
      {
         id = controlGroupId;
         this.defaultLocation = defaultLocation;
         applyingNoFunction = false;

         // The instance is handed to the manager from inside the constructor, after its fields are
         // set.
         Singleton<GroupManager>.Instance.AddControlGroup(this);
      }

      public ControlGroup(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation defaultLocation = AssignerControlLocation.Here)
         : this(new ControlGroupId(name, regularity, regular, index), defaultLocation)
      {
      }

      public ControlGroupId Id { get { return id; } }
      public int NumControls{ get { return controls.Count; } }
      public int NumControlGroups
      {
         get
         {
            // Before resolution this counts the pending entries. After resolution it counts array
            // slots, including null slots for groups that were not found. For example, 3 pending
            // entries with one missing still give 3.
            lock (GroupManager.GroupContentLock)
               return containedGroups == null ? pendingGroups.Count : containedGroups.Length;
         }
      }

      public bool DisconnectedFromControls
      {
         get { return disconnectedFromControls; }
      }

      /// <summary>
      /// The Select is lazy and runs when the caller enumerates. Before resolution it yields the
      /// instance's id, or the stored id when only an id was given. After resolution, a missing
      /// group yields null.
      /// </summary>
      public IEnumerable<ControlGroupId> GetContainedControlGroupIds()
      {
         if (NumControlGroups == 0)
            return Enumerable.Empty<ControlGroupId>();

         if (containedGroups != null)
            return containedGroups.Select(group => group?.Id);
         return pendingGroups.Select(pending => pending.Group != null ? pending.Group.Id : pending.GroupId);
      }

      public IEnumerable<NetworkControlId> GetControlIds()
      {
         return GetControlIdList();
      }

      public FunctionGroup GetAssignedFunctionGroup()
      {
         return assignedFunctionGroup;
      }

      internal static bool IsDummyControl(NetworkControlId controlId)
      {
         // Only the shared static instance counts as a dummy. A new id with the same name is
         // treated as a real control.
         return ReferenceEquals(controlId, dummyControlId);
      }

      private static readonly NetworkFunctionId noFunctionId = new NetworkFunctionId("No Function", AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.Here);
      private static readonly NetworkControlId dummyControlId = new NetworkControlId("ControlGroup.DummyControlId", AssignerRegularity.NotSet, 0, 0, AssignerControlLocation.Here);

      /// <summary>
      /// Any part left out comes from this group's id or default location. For example,
      /// AddControl("X") on a group with regularity R, regular 2 and index 5 adds ("X", R, 2, 5,
      /// defaultLocation).
      /// </summary>
      public ControlGroup AddControl(string controlName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, AssignerControlLocation? location = null)
      {
         this.AddControl(new NetworkControlId(controlName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index, location ?? defaultLocation));
         return this;
      }
      public ControlGroup AddControl(ControlId controlId, AssignerControlLocation? location = null)
      {
         this.AddControl(new NetworkControlId(controlId, location ?? defaultLocation));
         return this;
      }
      /// <summary>
      /// Once a function group is assigned, the add is refused with an error log instead of an
      /// exception. Duplicate ids are not filtered out.
      /// </summary>
      public ControlGroup AddControl(NetworkControlId controlId)
      {
         lock (GroupManager.GroupContentLock)
         {
            if (assignedFunctionGroup != null)
               log.TraceEvent(TraceEventType.Error, 0, "Cannot add {0} to group {1} as group already assigned", controlId, Id);
            else
               controls.Add(controlId);
         }
         return this;
      }

      /// <summary>
      /// The dummy entry counts toward NumControls but is skipped when "No Function" is queued.
      /// </summary>
      public ControlGroup AddDummyControl()
      {
         AddControl(dummyControlId);
         return this;
      }

      public ControlGroup AddControlGroup(string controlGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
      {
         AddControlGroup(new ControlGroupId(controlGroupName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index));
         return this;
      }
      public ControlGroup AddControlGroup(ControlGroupId controlGroupId)
      {
         AddPendingGroup(controlGroupId, null);
         return this;
      }
      public ControlGroup AddControlGroup(ControlGroup controlGroup)
      {
         AddPendingGroup(null, controlGroup);
         return this;
      }
      /// <summary>
      /// The public overloads fill only one of the two arguments. Once the groups have been
      /// resolved, pendingGroups is null and further adds are refused.
      /// </summary>
      private void AddPendingGroup(ControlGroupId groupId, ControlGroup group)
      {
         lock (GroupManager.GroupContentLock)
         {
            // Locking means decisions we make from this point on based on the accuracy of our prior check are valid despite 
            //  any changes to reflect from another thread.
            if (pendingGroups == null)
               log.TraceEvent(TraceEventType.Error, 0, "Cannot add group {0} to group {1} as it has already been processed.", groupId, Id);
            else
               pendingGroups.Add(new ControlGroup.PendingGroup() { GroupId = groupId, Group = group });
         }
      }

      /// <summary>
      /// Assigning the group that is already assigned does nothing. Otherwise the no-function state
      /// ends, the group detaches from the old function group, and then it attaches to the new one.
      /// </summary>
      internal void AssignFunctionGroup(FunctionGroup functionGroup)
      {
         lock (GroupManager.GroupContentLock)
         {
            if (assignedFunctionGroup != functionGroup)
            {
               applyingNoFunction = false;
               Unassign();
               assignedFunctionGroup = functionGroup;
               assignedFunctionGroup.AttachControlGroup(this);
            }
         }
      }

      /// <summary>
      /// The lock is re-entrant, so taking it again here works when callers already hold it.
      /// </summary>
      private void Unassign()
      {
         lock (GroupManager.GroupContentLock)
            if (assignedFunctionGroup != null)
            {
               assignedFunctionGroup.DetachControlGroup(this);
               assignedFunctionGroup = null;
            }
      }

      internal void ApplyNoFunction()
      {
         lock (GroupManager.GroupContentLock)
         {
            // The flag makes repeated calls do nothing until AssignFunctionGroup clears it again.
            if (!applyingNoFunction)
            {
               Unassign();

               foreach (var controlId in controls)
                  if (!IsDummyControl(controlId))
                     Singleton<GroupManager>.Instance.GroupContentAssigner.QueueAssignment(controlId, noFunctionId);

               // Resolving here fixes the nested-group list for good. An entry that could not be
               // found is null and is skipped in the loop below.
               EnsureContainedGroupsResolved();
               foreach (var group in containedGroups)
                  group?.ApplyNoFunction();
               applyingNoFunction = true;
            }
         }
      }

      public void SetDisconnectFromControls(bool disconnect)
      {
         lock (GroupManager.GroupContentLock)
         {
            var currentFlag = disconnectedFromControls;
            disconnectedFromControls = disconnect;

            // Functions are applied again only when the group goes from disconnected to connected
            // while assigned. For example, a change from true to false with a function group
            // applies them, while a change from false to true or from false to false does not.
            if (currentFlag && !disconnect && assignedFunctionGroup != null)
               assignedFunctionGroup.ApplyFunctionsToControlGroup(this);

            // The new flag is passed down to every nested group that was found, whatever value it
            // had before.
            EnsureContainedGroupsResolved();
            foreach (var group in containedGroups)
               group?.SetDisconnectFromControls(disconnect);
         }
      }

      /// <summary>
      /// The array keeps the order in which groups were added. An instance given directly is used
      /// as is, and an id is looked up through the manager. Setting pendingGroups to null marks the
      /// list as resolved, so this runs only once.
      /// </summary>
      private void ResolveContainedGroups()
      {
         lock (GroupManager.GroupContentLock)
         {
            if (pendingGroups != null)
            {
               var pendingCount = pendingGroups.Count;
               containedGroups = new ControlGroup[pendingCount];
               for (var index = 0; index < pendingCount; index++)
               {
                  var pending = pendingGroups[index];
                  var group = pending.Group;
                  if (group == null)
                  {
                     group = Singleton<GroupManager>.Instance.FindControlGroup(pending.GroupId);
                     if (group == null)
                        log.TraceEvent(TraceEventType.Error, 0, "Failed to find ControlGroup {0}", pending.GroupId);
                  }
                  containedGroups[index] = group;
               }
               pendingGroups = null;
            }
         }
      }

      private void EnsureContainedGroupsResolved()
      {
         // This check runs without the lock. ResolveContainedGroups checks pendingGroups again
         // under the lock, so two threads racing here still resolve only once.
         if (containedGroups == null)
            ResolveContainedGroups();
      }

      internal void ShowAssignment()
      {
         lock (GroupManager.GroupContentLock)
         {
            if (assignedFunctionGroup != null)
            {
               Console.WriteLine("Currently assigned to FunctionGroup:");
               Console.WriteLine(" {0}", assignedFunctionGroup.Id);
            }
            else if (applyingNoFunction)
               Console.WriteLine("Currently applying \"No Function\" to all Controls");
            else
               Console.WriteLine("Not currently assigned to any FunctionGroup.");
         }
      }

      internal void ShowContents()
      {
         lock (GroupManager.GroupContentLock)
         {
            Console.WriteLine("Contains Controls:");
            if (!controls.Any())
               Console.WriteLine(" None");
            else
               foreach (var controlId in controls)
                  Console.WriteLine(" {0}", controlId);

            Console.WriteLine();

            Console.WriteLine("Contains Control Groups:");
            // Showing the contents resolves the nested groups, which also stops further groups
            // from being added.
            EnsureContainedGroupsResolved();
            if (!containedGroups.Any())
               Console.WriteLine(" None");
            else
               foreach (var group in containedGroups)
                  Console.WriteLine(" {0}", group?.Id != null ? group.Id.ToString() : ("MISSING"));
         }
      }

      internal IReadOnlyList<NetworkControlId> GetControlIdList()
      {
         // This returns the live list, not a copy.
         return controls;
      }

      internal IReadOnlyList<ControlGroup> GetContainedGroups()
      {
         // Reading the nested groups resolves them, which fixes the list.
         EnsureContainedGroupsResolved();
         return containedGroups;
      }

      #region Overrides of Object
      public override string ToString()
      {
         // The base string is the type name, and the id is appended to it.
         var builder = new StringBuilder(base.ToString(), 128);
         builder.Append(" ID: ").Append(Id);
         return builder.ToString();
      }
      #endregion

      private readonly List<NetworkControlId> controls = new List<NetworkControlId>();
      private class PendingGroup
      {
         public ControlGroupId GroupId;
         public ControlGroup Group;
      }

      /// <summary>
      /// While this is non-null, the group still accepts AddControlGroup.
      /// </summary>
      private List<PendingGroup> pendingGroups = new List<PendingGroup>();

      /// <summary>
      /// Null until the first resolution. After that, a slot is null for a group that could not be
      /// found.
      /// </summary>
      private ControlGroup[] containedGroups;
      private FunctionGroup assignedFunctionGroup;
      private bool applyingNoFunction;
      private bool disconnectedFromControls;
      private readonly ControlGroupId id;
      private readonly AssignerControlLocation defaultLocation;
   }
}
