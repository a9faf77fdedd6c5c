using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// Class for composing paths, has underlying logic and state nessesary for compositing sequenced paths deterministically.
    /// </summary>
    internal sealed class WindowSetMethodTree : IComposesSequencedFilePaths
    {
        /// <summary>
        /// The three path parts are split once here; composing and parsing must use the same parts
        /// so numbers round-trip.
        /// </summary>
        private readonly string directory;
        private readonly string baseName;
        private readonly string extension;

        public WindowSetMethodTree(string filePath)
        {
            // A null path fails the assertion; Path methods return null for a root or null path,
            // which the next assertion rejects.
            PriroraAssert.Assert(filePath != null);
            directory = Path.GetDirectoryName(filePath);
            baseName = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);

            PriroraAssert.Assert(directory != null && baseName != null && extension != null);
        }

        /// <summary>
        /// All existing sequence numbers for the current file path format.
        /// </summary>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory yields no numbers instead of an error.
                string searchDirectory = directory.Length == 0 ? "." : directory;
                if (!Directory.Exists(searchDirectory))
                    return Enumerable.Empty<ulong>();

                // Enumeration is lazy, so this catch only covers errors raised while starting
                // EnumerateFiles; errors during later iteration reach the caller directly.
                try
                {
                    return Directory.EnumerateFiles(searchDirectory)
                        .Select(ExtractSequenceNumber)
                        .Where(child => child.isValid)
                        .Select(child => child.sequenceNumber);
                }

                catch (Exception ex)
                {
                    // Asserts in debug, then rethrows so the caller still sees the failure.
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Composes the file path for a sequence number.
        /// </summary>
        /// <param name="sequenceNumber">Sequence number to compose the path for.</param>
        /// <returns>A valid FilePath for the given sequence number.</returns>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            // Example: for "C:\logs\run.txt" and 42 this gives "C:\logs\run_42.txt".
            return Path.Combine(directory, baseName + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Given a path, attempt to extract the sequence number from it. This method is happy for numbers to be large
        /// (greater than 9 digits) but will NOT count them as a sequence number if
        ///
        /// * There are trailing characters on the sequence number
        /// * The sequence number delimiter (ie "_") is skipped
        /// * The sequence number's base is not Decimal
        /// </summary>
        /// <param name="path">Path to attempt to extract sequence number from</param>
        /// <param name="sequenceNumber">Out sequence number</param>
        /// <returns>True if a sequence number was extracted.</returns>
        private bool TryExtractSequenceNumber(string path, out ulong sequenceNumber)
        {
            // Set before any early return so the out value is 0 when extraction fails.
            sequenceNumber = 0;
            // The comparison is ordinal and case-sensitive, so ".TXT" does not match ".txt".
            if (!Path.GetExtension(path).Equals(extension))
                return false;

            //   Chop off the extension.
            path = Path.GetFileNameWithoutExtension(path);

            //   Does it START with the filename-before-seqnum-and-back?
            if (!path.StartsWith(baseName))
                return false;

            //   Drop the filename segment.
            path = path.Substring(baseName.Length);

            //   Is the sequence number delimiter there?
            if (!path.StartsWith("_"))
                return false;

            //   Drop the sequence number delimiter
            path = path.Substring(1);

            //   TryParse
            return ulong.TryParse(path, out sequenceNumber);
        }

        /// <summary>
        /// Given a file path attempt to extract the sequence number from it, returning an {IsValid, SequenceNumber} tuple.
        /// </summary>
        /// <param name="path">The file path to attempt to extract the sequence number from.</param>
        /// <returns>An {IsValid, SequenceNumber} tuple with the attempt at extraction.</returns>
        private AddinServiceMethodTree<ulong, bool> ExtractSequenceNumber(string path)
        {
            // On failure the tuple carries 0 with isValid false; callers filter on the flag, never
            // on the number.
            ulong sequenceNumber;
            bool isValid = TryExtractSequenceNumber(path, out sequenceNumber);
            return new AddinServiceMethodTree<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
