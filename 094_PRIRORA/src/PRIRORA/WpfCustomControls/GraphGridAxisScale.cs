namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Scale of a graph grid axis
    /// </summary>
    public enum GraphGridAxisScale
    {
        /// <summary> Values are placed as they are </summary>
        Linear,

        /// <summary> Values are placed by their log10 </summary>
        Log
    }
}
