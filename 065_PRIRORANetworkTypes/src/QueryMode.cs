namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The query mode
    /// </summary>
    public enum QueryMode
    {
        /// <summary>
        /// Compressed is zero, so queries default to compressed.
        /// </summary>
        Compressed = 0,
        Expanded = 1,
    }
}
