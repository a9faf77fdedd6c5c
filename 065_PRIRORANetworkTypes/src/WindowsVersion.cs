namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The running OS Version for Utilities UI code conditional logic
    /// </summary>
    public enum WindowsVersion
    {
        /// <summary>
        /// Only Windows 10 is named; any other OS reads as Unknown.
        /// </summary>
        [System.ComponentModel.Description("Unknown")]
        Unknown = 0,
        [System.ComponentModel.Description("Windows 10")]
        Windows10 = 1
    }
}
