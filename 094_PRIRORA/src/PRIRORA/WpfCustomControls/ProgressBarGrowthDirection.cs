namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Direction in which a centred progress bar grows
    /// </summary>
    public enum ProgressBarGrowthDirection
    {
        /// <summary> From the centre towards Maximum </summary>
        CentreToMaximum,

        /// <summary> From the centre towards Minimum </summary>
        CentreToMinumum
    }
}
