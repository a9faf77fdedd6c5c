namespace PRIRORA.SolraLor
{
    using NetworkTypes;

    /// <summary>
    /// Provides format labellers.
    /// </summary>
    public interface IProvidesFormatLabellers
    {
        /// <summary>
        /// Gets the labeller for a format.
        /// </summary>
        /// <param name="formatId">The format.</param>
        /// <returns>The labeller for <paramref name="formatId"/>.</returns>
        ILabelsFormat GetLabellerForFormat(FormatId formatId);
    }
}
