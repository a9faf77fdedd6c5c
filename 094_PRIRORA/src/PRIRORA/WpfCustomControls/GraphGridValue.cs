namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Grid value for graph grids
    /// </summary>
    public class GraphGridValue
    {
        /// <summary>
        /// Value
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Is line visible
        /// </summary>
        public bool ShowLine { get; set; }
        /// <summary>
        /// Is Label visible
        /// </summary>
        public bool ShowLabel { get; set; }

        /// <summary>
        ///     Costructor
        /// </summary>
        public GraphGridValue()
        {
            // Defaults make a new grid value both draw its line and show its label.
            Value= 0;
            ShowLine = true;
            ShowLabel = true;
        }
    }
}
