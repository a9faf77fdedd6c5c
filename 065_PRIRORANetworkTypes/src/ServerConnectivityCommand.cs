using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The server connection command
    /// </summary>
    [Serializable]
    public enum ServerConnectivityCommand
    {
        /// <summary>
        /// Disconnect is zero, matching ServerConnectionCommand.
        /// </summary>
        Disconnect = 0,
        ConnectToRemote,
        ConnectToLocal,
        ClearOfflineServer,
        SetRemotePassword,
    }
}
