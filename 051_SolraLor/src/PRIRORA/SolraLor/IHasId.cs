namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Base interface type for types that have identifier accessor. 
    /// </summary>
    /// <typeparam name="TId">Type of the identifier; this must be a value type.</typeparam>
    public interface IHasId<TId>
        where TId : struct
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        TId Id { get; }
    }
}
