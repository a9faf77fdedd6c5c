using System.Collections.Generic;

namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// Names the files of a rotated file set by sequence number.
    /// </summary>
    public interface IComposesSequencedFilePaths
    {
        /// <summary>
        /// Sequence numbers of the files that exist already.
        /// </summary>
        IEnumerable<ulong> InitialSequenceNumbers { get; }

        string ComposeFilePath(ulong sequenceNumber);
    }
}
