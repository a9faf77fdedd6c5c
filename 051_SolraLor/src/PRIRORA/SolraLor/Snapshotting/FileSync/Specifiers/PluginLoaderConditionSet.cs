using System;

namespace PRIRORA.SolraLor.Snapshotting.FileSync.Specifiers
{
    /// <summary>
    /// Base class for file sync specifier that lacks file info
    /// </summary>
    internal abstract class PluginLoaderConditionSet : ISpecifiesFileSync
    {
        /// <summary>
        /// Name of file
        /// </summary>
        string ISpecifiesFileSync.FilePath
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The number of rotated files desired
        /// </summary>
        uint ISpecifiesFileSync.RotatedFileCount
        {
            // Fixed at a single file, so there is no rotation.
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the period
        /// </summary>
        public abstract TimeSpan Period
        {
            get;
        }

        /// <summary>
        /// Gets whether or not the snapshot may be saved to file now
        /// </summary>
        public abstract bool MaySyncToFileNow
        {
            get;
        }

        protected PluginLoaderConditionSet()
        {
        }
    }
}
