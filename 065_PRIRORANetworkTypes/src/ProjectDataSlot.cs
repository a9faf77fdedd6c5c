/*
 * Describes a project's data slots and which client machine each slot is assigned to or was saved
 * from, together with event arguments for project assignment, command state and save status. A
 * slot's name comes from its component type and index. UiName and AssignedToClient derive their
 * values from the saved and assigned client fields. ProjectStatusEventArgs extends the
 * command-state arguments and adds path and save details to their text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Slot in project to put data (see ProjectClientAssignmentsEventArgs)
    /// </summary>
    [DataContract]
    public class ProjectDataSlot
    {
        public const int MaxUiNameLen = 16;

        public ProjectDataSlot(ComponentType dataType, int dataIndex)
        {
            // Joins the ComponentType value's name and the decimal index with no separator.
            SlotName = dataType + dataIndex.ToString(); // e.g. "Ana_DSP1"
            SlotIndex = dataIndex;
        }

        [DataMember] public string SlotName { get; set; }

        [DataMember] public int SlotIndex { get; set; }

        [DataMember] public string AssignedClientMachineName { get; set; }

        [DataMember] public string AssignedClientMacAddress { get; set; }

        [DataMember] public string SavedClientMachineName { get; set; }

        [DataMember] public string SavedClientMacAddress { get; set; }

        // Name Saved in project data
        public string UiName
        {
            get
            {
                // A null or empty saved name shows "Empty"; longer names are cut to MaxUiNameLen,
                // so a 20-character name shows its first 16 characters and a 5-character name is
                // shown whole.
                if (String.IsNullOrEmpty(SavedClientMachineName))
                {
                    return "Empty";
                }

                int len = SavedClientMachineName.Length;
                return SavedClientMachineName.Substring(0, len > MaxUiNameLen ? MaxUiNameLen : len);
            }
        }

        // Assigned to client?
        public bool AssignedToClient
        {
            // Depends only on the MAC address, not the machine name; a null, empty or
            // whitespace-only address counts as unassigned.
            get { return !String.IsNullOrWhiteSpace(AssignedClientMacAddress); }
        }

        public override string ToString()
        {
            return String.Format("{0}: client='{1}' data='{2}'  assigned={3}",
                SlotName,
                AssignedClientMachineName,
                SavedClientMachineName,
                AssignedToClient);
        }
    }

    [DataContract]
    public class ProjectClientAssignmentsEventArgs : ValueEventArgs
    {
        /// <summary>
        /// This property has no [DataMember], so the data contract serializer leaves it out.
        /// </summary>
        public String ProjectName { get; set; }

        [DataMember] public List<ProjectDataSlot> ProjectDataSlots { get; set; }
    }

    [DataContract]
    public class ServerCommandStateEventArgs : ValueEventArgs
    {
        public ServerCommandStateEventArgs()
        {
        }

        // copy constructor used for subclasses
        public ServerCommandStateEventArgs(ServerCommandStateEventArgs other)
        {
            Command = other.Command;
        }

        [DataMember] public PRIRORA.NetworkTypes.CurrentCommand Command { get; set; }

        public override string ToString()
        {
            return "CurCmd=" + Command;
        }
    }

    [DataContract]
    public class ProjectStatusEventArgs : ServerCommandStateEventArgs
    {
        /// <summary>
        /// Uses the parameterless base constructor, so Command keeps its default until set, and
        /// SaveOrLoadInProgress starts false.
        /// </summary>
        public ProjectStatusEventArgs(string projectPath, SaveStatus saved)
        {
            CurrentPath = projectPath;
            CurrentSaveStatus = saved;
        }

        [DataMember] public string CurrentPath { get; set; }

        [DataMember] public SaveStatus CurrentSaveStatus { get; set; }

        [DataMember] public bool SaveOrLoadInProgress { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + String.Format(" Path={0} status={1} SaveOrLoad={2}",
                CurrentPath, CurrentSaveStatus, SaveOrLoadInProgress);
        }
    }
}
