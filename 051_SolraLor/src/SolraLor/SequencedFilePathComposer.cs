using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// Composes and parses the sequence-numbered paths of a rotated file.
    /// </summary>
    internal sealed class SequencedFilePathComposer : IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string baseName;
        private readonly string extension;

        public SequencedFilePathComposer(string filePath)
        {
            PriroraAssert.Assert(filePath != null);

            directory = Path.GetDirectoryName(filePath);
            baseName = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);

            PriroraAssert.Assert(directory != null && baseName != null && extension != null);
        }

        /// <summary>
        /// Retrieves list of existing log file sequence numbers.
        /// </summary>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory gives an empty sequence rather than an exception.
                if (!Directory.Exists(directory))
                {
                    return Enumerable.Empty<ulong>();
                }
                try
                {
                    // The query is deferred, so the directory is read when the result is
                    // enumerated and not inside this try; errors during enumeration are not caught
                    // here.
                    return from filePath in Directory.EnumerateFiles(directory)
                           select ParseSequenceNumber(filePath)
                           into number
                           where number.isValid
                           select number.sequenceNumber;
                }
                catch (Exception exception)
                {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + exception.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns path to given log sequence number.
        /// </summary>
        /// <param name="sequenceNumber">Log file sequence number.</param>
        /// <returns>Path to log file corresponding to sequence number.</returns>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            // For example "logs/app.txt" with 7 becomes "logs/app_7.txt".
            return Path.Combine(directory, baseName + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Extracts sequence number from log file path.
        /// </summary>
        /// <param name="filePath">Log file path.</param>
        /// <param name="sequenceNumber">Extracted sequence number.</param>
        /// <returns>True if extraction was successful.</returns>
        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            sequenceNumber = 0;

            // The extension comparison is ordinal and case-sensitive.
            if (!Path.GetExtension(filePath).Equals(extension))
            {
                return false;
            }
            filePath = Path.GetFileNameWithoutExtension(filePath);
            // StartsWith here is culture-sensitive. Names such as "app_x" fail at the number parse
            // further down.
            if (!filePath.StartsWith(baseName))
            {
                return false;
            }
            filePath = filePath.Substring(baseName.Length);
            if (!filePath.StartsWith("_"))
            {
                return false;
            }
            filePath = filePath.Substring(1);
            // For "app_12" this yields 12. An empty remainder or a negative number fails, and
            // values above ulong's range fail too.
            return ulong.TryParse(filePath, out sequenceNumber);
        }

        private StoreServiceEditorSerializer<ulong, bool> ParseSequenceNumber(string filePath)
        {
            ulong sequenceNumber;
            var isValid = TryParseSequenceNumber(filePath, out sequenceNumber);
            // The number is 0 when parsing failed, so callers must check isValid.
            return new StoreServiceEditorSerializer<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
