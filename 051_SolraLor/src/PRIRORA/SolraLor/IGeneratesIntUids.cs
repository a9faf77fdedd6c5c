namespace PRIRORA.SolraLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Generates unique integer identifiers.
    /// </summary>
    public interface IGeneratesIntUids
    {
        /// <summary>
        /// Generates the next identifier that is not one of <paramref name="excludedResults"/>.
        /// </summary>
        /// <param name="excludedResults">Identifiers that must not be returned.</param>
        /// <returns>The generated identifier.</returns>
        int GenerateNext(HashSet<int> excludedResults);
    }
}
