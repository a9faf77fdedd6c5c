/*
 * Lists the connection states. Only Disconnected is set explicitly; the rest follow as 1 to 8 in
 * declaration order.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The server connection status
    /// </summary>
    [Serializable]
    public enum ServerConnectionStatus
    {
        /// <summary>
        /// Zero, so a status field starts as Disconnected.
        /// </summary>
        Disconnected = 0,
        InvalidOrError,
        ConnectedNegotiating,
        ConnectedSuccessfully,
        ConnectedRequiresPassword,
        Full,
        RejectedConnection,
        IncompatibleVersions,
        DoesNotRecogniseUs
    }
}
