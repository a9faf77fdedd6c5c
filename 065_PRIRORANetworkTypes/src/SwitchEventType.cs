using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The switch event type
    /// </summary>
    [Serializable]
    public enum SwitchEventType
    {
        /// <summary>
        /// NotSet is zero, so an unset event is neither press nor release.
        /// </summary>
        NotSet = 0,
        PrePress,
        Press,
        Release,
        On,
        Off
    }
}
