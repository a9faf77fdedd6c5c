using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// RTA speed
    /// </summary>
    [Serializable]
    public enum RtaSpeed
    {
        /// <summary>
        /// Slow is zero and so is the default speed.
        /// </summary>
        Slow,
        Fast,
        Impulse
    }
}
