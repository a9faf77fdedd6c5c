/*
 * Base for file-sync specifiers: subclasses supply Period and MaySyncToFileNow, the rotated file
 * count is fixed at 1, and FilePath throws NotSupportedException.
 */
using System;

namespace SolraLor
{
    using PRIRORA.SolraLor.Snapshotting;

    internal abstract class XmlFileLoaderGroupAttribute : ISpecifiesFileSync
    {
        protected XmlFileLoaderGroupAttribute()
        {
        }

        public abstract TimeSpan Period { get; }

        public abstract bool MaySyncToFileNow { get; }

        string ISpecifiesFileSync.FilePath
        {
            get { throw new NotSupportedException(); }
        }

        uint ISpecifiesFileSync.RotatedFileCount
        {
            get { return 1; }
        }
    }
}
