namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Has an <see cref="Address"/>.
    /// </summary>
    public interface IAddressed
    {
        /// <summary>
        /// The address.
        /// </summary>
        Address Address { get; }
    }
}
