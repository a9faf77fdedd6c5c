using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Commands to assign and deassign processing elements to/from slots.
    /// </summary>
    [Serializable]
    public enum SlotAssignmentCommand
    {
        /// <summary>
        /// AssignToSlot is zero, so a default command assigns.
        /// </summary>
        AssignToSlot = 0,
        DeassignFromSlot
    }
}
