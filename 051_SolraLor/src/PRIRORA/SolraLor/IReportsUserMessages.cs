namespace PRIRORA.SolraLor
{
    using NetworkTypes;

    /// <summary>
    /// Indicates implemented capability of sending user messages (warnings, infos, et cetera).
    /// </summary>
    public interface IReportsUserMessages
    {
        /// <summary>
        /// Sends a message to the user.
        /// </summary>
        void SendMessage(MsgEventArgs msg);
    }
}
