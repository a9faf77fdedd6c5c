namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The linking mode for real values
    /// </summary>
    public enum RealValueLinkingMode
    {
        /// <summary>
        /// Relative is zero, so linking defaults to relative changes.
        /// </summary>
        [System.ComponentModel.Description("Relative")]
        Relative = 0,
        [System.ComponentModel.Description("Absolute")]
        Absolute = 1,
    }
}
