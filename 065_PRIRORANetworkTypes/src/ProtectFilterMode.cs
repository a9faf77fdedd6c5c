namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The protect filter mode
    /// </summary>
    public enum ProtectFilterMode
    {
        /// <summary>
        /// Full is zero and so is the default mode.
        /// </summary>
        Full = 0,
        Partial = 1,
    }
}
