namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Settings shared by the status messages (<see cref="MsgEventArgs"/>).
    /// </summary>
    public static class MsgAssignerArgs
    {
        /// <summary>
        /// How long a status message stays up; <see cref="StatusMessageDurationHelper"/> gives the
        /// seconds (Persistent 0, meaning it stays). NormalDuration and WarningTimeout are not in
        /// its map and get the Standard length.
        /// </summary>
        public enum StatusMessageDuration
        {
            Persistent,
            Short,
            Standard,
            Long,
            NormalDuration,
            WarningTimeout,
        }
    }
}
