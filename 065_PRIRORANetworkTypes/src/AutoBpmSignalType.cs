namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The type of signal being input
    /// </summary>
    public enum AutoBpmSignalType
    {
        /// <summary>
        /// Signal is simple percussive beat eg. kick/snare
        /// </summary>
        SimplePercussive = 0,

        /// <summary>
        /// Signal is more complex eg. other percussive/ambient sounds
        /// </summary>
        Complex = 1
    }
}
