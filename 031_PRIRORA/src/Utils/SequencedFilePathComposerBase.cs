using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Utils
{
    /// <summary>Base for composers that do not support sequenced file paths.</summary>
    /// <seealso cref="PRIRORA.UtilsLib.FileRotate.IComposesSequencedFilePaths" />
    internal abstract class SequencedFilePathComposerBase : PRIRORA.UtilsLib.FileRotate.IComposesSequencedFilePaths
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequencedFilePathComposerBase"/> class.
        /// </summary>
        protected SequencedFilePathComposerBase()
        {
        }

        /// <summary>
        /// Not supported; always throws <see cref="System.NotSupportedException"/>.
        /// </summary>
        IEnumerable<ulong> PRIRORA.UtilsLib.FileRotate.IComposesSequencedFilePaths.InitialSequenceNumbers
        {
            // Callers that need initial sequence numbers must not use a composer built on this
            // base; it always throws.
            get { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// Not supported; always throws <see cref="System.NotSupportedException"/>.
        /// </summary>
        /// <param name="sequenceNumber">The file sequence number.</param>
        string PRIRORA.UtilsLib.FileRotate.IComposesSequencedFilePaths.ComposeFilePath(ulong sequenceNumber)
        {
            // Always throws for any sequence number, so file rotation cannot ask this type for
            // numbered paths.
            throw new System.NotSupportedException();
        }
    }
}
