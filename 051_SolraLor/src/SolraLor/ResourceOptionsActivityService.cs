/*
 * Base for file-sync specifiers whose subclasses supply only Period and MaySyncToFileNow; it fixes
 * RotatedFileCount at one and provides no file path.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal abstract class ResourceOptionsActivityService : ISpecifiesFileSync
    {
        public abstract TimeSpan Period
        {
            get;
        }

        public abstract Boolean MaySyncToFileNow
        {
            get;
        }

        String ISpecifiesFileSync.FilePath
        {
            get
            {
                // Any read of FilePath through the interface throws NotSupportedException.
                throw new NotSupportedException();
            }
        }

        UInt32 ISpecifiesFileSync.RotatedFileCount
        {
            get
            {
                return 1;
            }
        }

    }
}
