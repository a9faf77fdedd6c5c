namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Redundancy roles for network devices
    /// </summary>
    /// <remarks>
    /// Client code mantains dictionaries on this key, so changing from an enum to an object 
    /// with IEquatable would sabotage these dictionaries. For the same reason, never renumber
    /// these values, and only add new values at the end
    /// </remarks>
    public enum RedundancyRank
    {
        /// <summary>
        /// Active
        /// </summary>
        Main=0,
        /// <summary>
        /// Secondary active
        /// </summary>
        Backup=1,
    }
}
