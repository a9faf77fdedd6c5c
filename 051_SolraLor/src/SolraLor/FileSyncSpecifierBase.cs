/*
 * Base for file-sync specifiers. Subclasses supply Period and MaySyncToFileNow; FilePath throws
 * NotSupportedException and RotatedFileCount is fixed at 1.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal abstract class FileSyncSpecifierBase : ISpecifiesFileSync
    {
        public abstract TimeSpan Period { get; }

        public abstract bool MaySyncToFileNow { get; }

        string ISpecifiesFileSync.FilePath
        {
            get => throw new NotSupportedException();
        }

        uint ISpecifiesFileSync.RotatedFileCount
        {
            get => 1;
        }
    }
}
