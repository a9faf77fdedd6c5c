using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Snapshotting
{
    /// <summary>
    /// Represents a type specifying how configuration is synchronised down to file.
    /// </summary>
    public class FileSyncSpecifier : ISpecifiesFileSync
    {
        #region Construction
        /// <summary>
        /// Private constructor; the only instance is Instance.
        /// </summary>
        private FileSyncSpecifier() { }
        #endregion

        #region Properties

        /// <summary>
        /// Singleton instance of the <see cref="FileSyncSpecifier" /> class.
        /// </summary>
        public static FileSyncSpecifier Instance => s_instance.Value;

        /// <summary>
        /// An <see cref="ISpecifiesFileSync" /> specifying how file sync occurs, or <see langword="null" />.
        /// </summary>
        public ISpecifiesFileSync Specifier
        {
            get { return m_specifier; }

            // May be set only once. After it is set, IsEnabled becomes true for the rest of the
            // process.
            set
            {
                PriroraAssert.Assert(m_specifier == null, "Provider already set.");
                m_specifier = value;
            }
        }

        /// <summary>
        /// Whether <see cref="FileSyncSpecifier" /> represents a type that enables snapshot file synchronisation.
        /// </summary>
        public bool IsEnabled => m_specifier != null;

        /// <summary>
        /// The file path used in initial file load and regular file save.
        /// </summary>
        public string FilePath => m_specifier?.FilePath;

        /// <summary>
        /// How often snapshot is synced to file.
        /// </summary>
        public TimeSpan Period => m_specifier?.Period ?? TimeSpan.Zero;

        /// <summary>
        /// How many rotated snapshot files are kept.
        /// </summary>
        public int RotatedFileCount => m_specifier?.RotatedFileCount ?? 0;

        /// <summary>
        /// Whether snapshot may be synced to file, at this moment in time.
        /// </summary>
        public bool MaySyncToFileNow => m_specifier?.MaySyncToFileNow ?? false;

        #endregion

        #region Private

        #region Fields
        private ISpecifiesFileSync m_specifier;

        private static readonly Lazy<FileSyncSpecifier> s_instance =
            new Lazy<FileSyncSpecifier>(() => new FileSyncSpecifier());
        #endregion

        #endregion
    }
}
