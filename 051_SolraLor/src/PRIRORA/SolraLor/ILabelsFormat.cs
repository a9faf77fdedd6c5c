namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Provides labels that format specific kinds of audio.
    /// </summary>
    public interface ILabelsFormat
    {
        /// <summary>
        /// The format label. This is encoded so can not contain ';' or ':'.
        /// </summary>
        string FormatLabel { get; }

        /// <summary>
        /// The labels that make up the format label.
        /// </summary>
        string[] ComponentLabels { get; }

        /// <summary>
        /// The full labels that make up the format label.
        /// </summary>
        string[] ComponentFullLabels { get; }
    }
}
