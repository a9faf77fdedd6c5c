using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The Rack Gate Peak / RMS flag enum
    /// </summary>
    [Serializable]
    public enum RackGateLevelMode
    {
        /// <summary>
        /// Peak is zero, matching the other peak and RMS lists.
        /// </summary>
        Peak = 0,
        RMS,
    }
}
