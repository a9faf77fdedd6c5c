/*
 * Keeps a named, numbered set of framework elements for drag and drop, and copies each membership
 * change into linked groups. Each new group takes the next id from a static counter shared by all
 * groups. Adding or removing an element spreads through the associated groups by recursion. The
 * spread stops at any group that already has the element, or already lacks it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop {
    public class DragDropGroup {
        /// <summary>
        /// Shared by all instances and incremented before it is assigned, so the first group built
        /// gets id 1 and the second gets 2.
        /// </summary>
        private static int lastGroupId;
        private int groupId;
        private string name;
        private List<FrameworkElement> groupMembers;
        private bool resetOnUnload;
        private DragDropGroupMode mode;
        private List<DragDropGroup> associatedGroupList;

        /// <summary>
        /// Passes an explicit null array, so the group starts with no associated groups.
        /// </summary>
        public DragDropGroup()
          : this(true, (DragDropGroup[])null) { }

        public DragDropGroup(params DragDropGroup[] associatedGroups)
          : this(true, associatedGroups) { }

        public DragDropGroup(
          bool resetGroupMembersFrameworkElementsOnUnloadEvent,
          params DragDropGroup[] associatedGroups) {
            // The array is copied into a new list, so later changes to the caller's array do not
            // alter the links. A null array leaves AssociatedGroups null, and adding and removing
            // then do not spread to any other group.
            AssociatedGroups = associatedGroups == null
              ? null
              : new List<DragDropGroup>(associatedGroups);
            GroupMembers = new List<FrameworkElement>();
            lastGroupId++;
            GroupId = lastGroupId;
            ResetGroupMembersFrameworkElementsOnUnloadEvent =
              resetGroupMembersFrameworkElementsOnUnloadEvent;
        }

        public int GroupId {
            get { return groupId; }
            private set { groupId = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public List<FrameworkElement> GroupMembers {
            get { return groupMembers; }
            private set { groupMembers = value; }
        }

        public bool ResetGroupMembersFrameworkElementsOnUnloadEvent {
            get { return resetOnUnload; }
            private set { resetOnUnload = value; }
        }

        public DragDropGroupMode Mode {
            get { return mode; }
            set { mode = value; }
        }

        public List<DragDropGroup> AssociatedGroups {
            get { return associatedGroupList; }
            private set { associatedGroupList = value; }
        }

        public void AddElement(FrameworkElement newMember) {
            // This early return is what ends the recursion. If A is linked to B and B to A, adding
            // x to A adds it to B, and B then skips A because A already holds x.
            if (GroupMembers.Contains(newMember))
                return;
            GroupMembers.Add(newMember);
            if (AssociatedGroups != null)
            {
                // Only groups in this group's own list receive the element; each of them then
                // passes it on to its own links.
                foreach (var bc in AssociatedGroups.Where(group => !group.GroupMembers.Contains(newMember)))
                    bc.AddElement(newMember);
            }
        }

        public void RemoveElement(FrameworkElement groupMember) {
            if (GroupMembers.Contains(groupMember))
                GroupMembers.Remove(groupMember);
            // Removal spreads only into linked groups that still hold the element. This group has
            // already dropped it, so a link back to this group is filtered out and the recursion
            // ends.
            if (AssociatedGroups == null)
                return;
            foreach (var bc in AssociatedGroups.Where(group => group.GroupMembers.Contains(groupMember)))
                bc.RemoveElement(groupMember);
        }
    }
}
