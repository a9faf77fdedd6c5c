namespace PRIRORA.SolraLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Capable of providing its <see cref="INetDecoratable"/> parts at verbose and non-verbose states.
    /// </summary>
    public interface INetDecoratableParts
    {
        /// <summary>
        /// Supplies parts of a decorated string when decoration is <see langword="true"/>.
        /// </summary>
        /// <returns>Array of strings representing logical grouping for decoratable objects.</returns>
        IEnumerable<string> GetStandardParts(DecoratedStringFlags flags);

        /// <summary>
        /// Supplies parts of a decorated string when decoration is <see langword="true"/>.
        /// </summary>
        /// <returns>Array of strings representing logical grouping for decoratable objects.</returns>
        IEnumerable<string> GetVerboseParts(DecoratedStringFlags flags);
    }
}
