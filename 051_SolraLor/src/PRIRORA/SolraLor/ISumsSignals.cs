namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Capable of being summed.
    /// </summary>
    public interface ISumsSignals
    {
        /// <summary>
        /// How many destinations are carrying a certain <see cref="Address"/>.
        /// </summary>
        uint SummingCount { get; }
    }
}
