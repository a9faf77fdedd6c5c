using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Nominates that the SolraLor snapshot should be synced to file.
    /// </summary>
    /// <remarks>
    /// The implementing class should also declare a <c>public static readonly Instance</c>
    /// field which can be accessed to utilise the specifier singleton.
    /// </remarks>
    internal abstract class BookmarkLayout : ISpecifiesFileSync
    {
        #region Constructors

        /// <summary>
        /// Subclasses only supply Period and MaySyncToFileNow. The path and rotation count are
        /// fixed here.
        /// </summary>
        protected BookmarkLayout()
        {

        }

        #endregion

        #region ISpecifiesFileSync Implementation

        /// <summary>
        /// The time to wait between each snapshot file sync request.
        /// </summary>
        public abstract TimeSpan Period { get; }

        /// <summary>
        /// Gets a value indicating whether the current snapshot may be synced to
        /// file now or must wait.
        /// </summary>
        /// <remarks>
        /// If this property returns false then the current period will be
        /// extended to <see cref="Period"/>, so use this value to avoid
        /// unnecessary constant failures when trying to obtain the snapshot
        /// from the <see cref="Snapshotter"/>.
        /// </remarks>
        public abstract bool MaySyncToFileNow { get; }

        string ISpecifiesFileSync.FilePath
        {
            // These sync specifiers have no file path, so anything that reads FilePath through the
            // interface will throw NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        uint ISpecifiesFileSync.RotatedFileCount
        {
            // Always a single rotated file for these specifiers.
            get { return 1; }
        }

        #endregion
    }
}
