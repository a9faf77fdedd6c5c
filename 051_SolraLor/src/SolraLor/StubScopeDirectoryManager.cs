namespace SolraLor
{
    using System;

    using PRIRORA.SolraLor.Snapshotting;

    /// <summary>
    /// Provides file sync specification that has no file path and a single rotated file.
    /// </summary>
    internal abstract class StubScopeDirectoryManager : ISpecifiesFileSync
    {
        #region Constructors & Destructors

        /// <summary>
        /// Subclasses supply only Period and MaySyncToFileNow; reading FilePath through the
        /// interface always throws NotSupportedException.
        /// </summary>
        protected StubScopeDirectoryManager()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the period.
        /// </summary>
        public abstract TimeSpan Period { get; }

        /// <summary>
        /// Gets a value indicating whether synchronise file now.
        /// </summary>
        public abstract bool MaySyncToFileNow { get; }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Gets the file path.
        /// </summary>
        string ISpecifiesFileSync.FilePath => throw new NotSupportedException();

        /// <summary>
        /// Gets the rotated file count.
        /// </summary>
        uint ISpecifiesFileSync.RotatedFileCount => 1;

        #endregion
    }
}
