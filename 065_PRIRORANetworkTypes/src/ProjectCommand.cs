using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The Project command
    /// </summary>
    [Serializable]
    public enum ProjectCommand
    {
        /// <summary>
        /// SaveAs is zero, so a default command is a save, not a load.
        /// </summary>
        SaveAs = 0,
        Load,
        Clear,
        SetNotes
    }
}
