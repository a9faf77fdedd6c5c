using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// Base for objects that track unsaved changes.
    /// </summary>
    internal abstract class NetworkQueue : IHasMutableData
    {
        #region Expansion

        /// <summary>
        /// Gets a value indicating whether this instance has unsaved changes.
        /// </summary>
        public abstract bool DataChanged { get; }

        /// <summary>
        /// Resets the data changed.
        /// </summary>
        public abstract void ResetDataChanged();

        #endregion
    }
}
