namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Settings shared by the status messages (<see cref="MsgEventArgs"/>).
    /// </summary>
    public static class MsgAssignerArgs
    {
        /// <summary>
        /// How long a status message stays up; <see cref="StatusMessageDurationHelper"/> gives the
        /// seconds (Persistent 0, meaning it stays).
        /// </summary>
        public enum StatusMessageDuration
        {
            Persistent,
            Short,
            Standard,
            Long,
        }
    }
}
