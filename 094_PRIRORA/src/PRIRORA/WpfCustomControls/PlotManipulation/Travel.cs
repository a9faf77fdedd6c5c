namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    /// <summary>
    /// Direction along which a drag changes a value
    /// </summary>
    public enum Travel
    {
        /// <summary> Left to right </summary>
        Horizontal,

        /// <summary> Bottom to top </summary>
        Vertical,

        /// <summary> Along the up-right diagonal </summary>
        Incline,

        /// <summary> Round a centre </summary>
        Angular
    }
}
