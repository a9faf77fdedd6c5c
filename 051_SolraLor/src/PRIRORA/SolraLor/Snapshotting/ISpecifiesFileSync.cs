namespace PRIRORA.SolraLor.Snapshotting
{
    using System;

    /// <summary>
    /// States that an implementation of NetManager supports syncing to file.
    /// </summary>
    public interface ISpecifiesFileSync
    {
        /// <summary>
        /// Gets the file path.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Gets the periodicity that the current state will be saved to the NetworkSnapshotFile.
        /// </summary>
        TimeSpan Period { get; }

        /// <summary>
        /// Gets the number of files to save.
        /// </summary>
        int RotatedFileCount { get; }

        /// <summary>
        /// Gets a value indicating whether the file is allowed to be synchronised to.
        /// </summary>
        bool MaySyncToFileNow { get; }
    }
}
