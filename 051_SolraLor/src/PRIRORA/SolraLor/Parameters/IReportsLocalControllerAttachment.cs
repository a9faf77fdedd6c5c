namespace PRIRORA.SolraLor.Parameters
{
    using System;

    /// <summary>
    /// Both events fire only at the edges: the first local attach to an index and the last local
    /// detach from it.
    /// </summary>
    public interface IReportsLocalControllerAttachment
    {
        /// <summary>
        /// Event that indicates that this host has attached to an index that was previously unused on this host.
        /// </summary>
        event EventHandler<IdEventArgs<Address>> AttachingFirstLocalController;

        /// <summary>
        /// Event that indicates that this host has detached from an index.
        /// </summary>
        event EventHandler<IdEventArgs<Address>> DetachingLastLocalController;
    }
}
