using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Units Systems
    /// </summary>
    [Serializable]
    public enum UnitsSystem
    {
        /// <summary>
        /// Metric is zero and so is the default.
        /// </summary>
        Metric = 0,
        Imperial,
    }
}
