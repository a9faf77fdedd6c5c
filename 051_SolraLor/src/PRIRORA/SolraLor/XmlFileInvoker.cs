namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Abstract class used for specifying labels.
    /// </summary>
    internal abstract class XmlFileInvoker : ILabelsFormat
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected XmlFileInvoker()
        {
        }

        #region ILabelsFormat Members

        /// <summary>
        /// Read only property returning Format Label.
        /// Always returns empty string.
        /// </summary>
        public string FormatLabel
        {
            get
            {
                // Every subclass reports an empty format label, never null.
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the Component labels.
        /// Always returns an empty array.
        /// </summary>
        public string[] ComponentLabels
        {
            get
            {
                // A new empty array is returned on each read, so callers may modify it without
                // affecting other callers.
                return new string[] {};
            }
        }
        /// <summary>
        /// Returns the Full Component labels(prefix + label).
        /// Always returns an empty array.
        /// </summary>
        public string[] ComponentFullLabels
        {
            get
            {
                // Also a fresh empty array per read, matching ComponentLabels so both lists always
                // have equal length.
                return new string[] {};
            }
        }

        #endregion
    }
}
