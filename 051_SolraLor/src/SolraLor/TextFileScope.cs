using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Base for decoratable objects whose decorated string is empty.
    /// </summary>
    internal abstract class TextFileScope : INetDecoratable
    {
        /// <summary>
        /// Ignores the manager and flags and always yields an empty string.
        /// </summary>
        public string ToDecoratedString(IManagesNetwork netManager, DecoratedStringFlags flags)
        {
            return string.Empty;
        }
    }
}
