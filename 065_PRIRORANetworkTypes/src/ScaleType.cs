using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The audio meter scale type
    /// </summary>
    [Serializable]
    public enum ScaleType
    {
        /// <summary>
        /// Linear is zero and so is the default scale.
        /// </summary>
        Linear = 0,
        Logarithmic,
    }
}
