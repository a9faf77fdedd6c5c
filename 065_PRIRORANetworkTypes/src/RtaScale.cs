using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// RTA scale
    /// </summary>
    [Serializable]
    public enum RtaScale
    {
        /// <summary>
        /// Only one scale exists, so every value read is ThirdOctave.
        /// </summary>
        ThirdOctave = 0
    }
}
