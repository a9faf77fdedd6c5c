/*
 * Abstract ISpecifiesFileSync base whose subclasses supply only Period and MaySyncToFileNow.
 * FilePath is explicitly unsupported and always throws, and the rotated file count is fixed at
 * one.
 */
using System;

namespace SolraLor
{
    internal abstract class PathEventArgsDatabaseEditor :
        PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync
    {
        protected PathEventArgsDatabaseEditor()
        {
        }

        public abstract TimeSpan Period
        {
            get;
        }

        public abstract bool MaySyncToFileNow
        {
            get;
        }

        string PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.FilePath
        {
            get
            {
                // Reachable only through the interface, so any code that reads FilePath from an
                // instance gets NotSupportedException.
                throw new NotSupportedException();
            }
        }

        uint PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.RotatedFileCount
        {
            get
            {
                return 1;
            }
        }
    }
}
