namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Sizes of files as they take up the disk.
    /// </summary>
    public static class FileSizeUtils
    {
        /// <summary>
        /// The allocation unit of the disk (the NTFS default cluster).
        /// </summary>
        public const long ClusterSizeBytes = 4096;

        /// <summary>
        /// Rounds a file length up to whole clusters, the space the file takes on the disk.
        /// </summary>
        /// <param name="length">File length in bytes.</param>
        public static long FileLengthToDiskSize(long length)
        {
            return (length + ClusterSizeBytes - 1) / ClusterSizeBytes * ClusterSizeBytes;
        }
    }
}
