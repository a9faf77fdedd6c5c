using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The server connection command
    /// </summary>
    [Serializable]
    public enum ServerConnectionCommand
    {
        /// <summary>
        /// Disconnect is zero, so a default command disconnects.
        /// </summary>
        Disconnect = 0,
        Connect,
        UpdateSurfaceId
    }
}
