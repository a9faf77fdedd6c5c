namespace SolraLor
{
    using PRIRORA.UtilsLib;

    /// <summary>
    /// A labels format without any labels.
    /// </summary>
    internal abstract class EmptyLabelsFormat : PRIRORA.SolraLor.ILabelsFormat
    {
        #region Construction

        /// <summary>
        /// Initialises a new instance of the <see cref="EmptyLabelsFormat"/> class.
        /// </summary>
        protected EmptyLabelsFormat()
        {
        }

        #endregion

        #region ILabelsFormat implementation

        /// <summary>
        /// Gets the format label.
        /// </summary>
        /// <value>The format label.</value>
        public string FormatLabel
        {
            get
            {
                // An empty string rather than null, so callers can concatenate or compare without
                // a null check.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the short component labels.
        /// </summary>
        /// <value>The short component labels.</value>
        public string[] ComponentLabels
        {
            get
            {
                // A new zero-length array on each read, so a caller that writes into the result
                // cannot affect later reads.
                return new string[0];
            }
        }

        /// <summary>
        /// Gets the full component labels.
        /// </summary>
        /// <value>The full component labels.</value>
        public string[] ComponentFullLabels
        {
            get
            {
                // Same as the short labels: always empty, never null, never shared between calls.
                return new string[0];
            }
        }

        #endregion
    }
}
