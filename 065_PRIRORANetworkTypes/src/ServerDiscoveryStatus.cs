using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The server discovery status
    /// </summary>
    [Serializable]
    public enum ServerDiscoveryStatus
    {
        /// <summary>
        /// Offline is zero, so a server counts as offline until discovered.
        /// </summary>
        Offline = 0,
        Discovered,
    }
}
