using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The data save status
    /// </summary>
    [Serializable]
    public enum SaveStatus
    {
        /// <summary>
        /// Unknown is zero; an unset status is not NoneLoaded.
        /// </summary>
        Unknown = 0,
        NoneLoaded,
        Unsaved,
        SavedToBackgroundFile,
        SavedToUserFile,
        SaveOrLoadInProgress,
    }
}
