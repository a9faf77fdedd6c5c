using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Single rotated file; the path is not provided here, so an active synchronizer using this
    /// specifier throws when built.
    /// </summary>
    internal abstract class SymbolSettingsServerLayout : ISpecifiesFileSync
    {
        #region Properties
        /// <summary>
        /// Time to wait between snapshot syncs.
        /// </summary>
        public abstract TimeSpan Period { get; }

        string ISpecifiesFileSync.FilePath => throw new NotSupportedException();

        uint ISpecifiesFileSync.RotatedFileCount => 1U;

        /// <summary>
        /// Whether snapshot may currently be synced to file.
        /// </summary>
        public abstract bool MaySyncToFileNow { get; }
        #endregion
    }
}
