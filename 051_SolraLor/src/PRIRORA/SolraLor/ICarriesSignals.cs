namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Capable of reporting signal type.
    /// </summary>
    public interface ICarriesSignals
    {
        /// <summary>
        /// Gets the <see cref="Signals"/> that the source is carrying.
        /// </summary>
        Signals CarriedSignals { get; }
    }
}
