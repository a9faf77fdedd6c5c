/*
 * Maps snapshot sequence numbers to file paths and back. The constructor splits the base path into
 * directory, base name and extension, ComposeFilePath joins them around the number, and
 * ExistingSequenceNumbers scans the directory and turns each matching file name back into a number
 * with TryParseSequenceNumber. For a base path of "snap/state.bin" and sequence number 7, the path
 * is "snap/state_7.bin".
 */
namespace SolraLor
{
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.FileRotate;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A File Sequence for the Snapshots
    /// </summary>
    internal sealed class DialogTableDirectoryManager : IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string baseName;
        private readonly string extension;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogTableDirectoryManager"/> class.
        /// </summary>
        /// <param name="filePath">The base file path of the snapshot files.</param>
        public DialogTableDirectoryManager(string filePath)
        {
            PriroraAssert.Assert(filePath != null);

            // For a bare name such as "state.bin" the directory is empty, so Directory.Exists is
            // false and no existing numbers are reported.
            this.directory = Path.GetDirectoryName(filePath);
            this.baseName = Path.GetFileNameWithoutExtension(filePath);
            this.extension = Path.GetExtension(filePath);

            PriroraAssert.Assert(this.directory != null && this.baseName != null && this.extension != null);
        }

        /// <summary>
        /// Gets the collection of existing sequence numbers in the snapshot directory.
        /// </summary>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                if (!Directory.Exists(this.directory))
                {
                    return Enumerable.Empty<ulong>();
                }

                try
                {
                    // The file scan runs as an unevaluated query, so it is not read until the
                    // caller enumerates the result.
                    return Directory.EnumerateFiles(this.directory)
                        .Select(this.ParseFilePath)
                        .Where(parsed => parsed.isValid)
                        .Select(parsed => parsed.sequenceNumber);
                }
                catch (Exception exc)
                {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + exc.Message);
                    throw;
                }
            }
        }

        /// <inheritdoc/>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            return Path.Combine(this.directory, this.baseName + "_" + sequenceNumber + this.extension);
        }

        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            // Assigned first so the out value is 0 on every early rejection.
            sequenceNumber = 0;
            // Extensions must match exactly, so "state_7.BIN" is rejected when the base extension
            // is ".bin".
            if (!Path.GetExtension(filePath).Equals(this.extension))
            {
                return false;
            }

            filePath = Path.GetFileNameWithoutExtension(filePath);

            if (!filePath.StartsWith(this.baseName))
            {
                return false;
            }

            // Tracing "snap/state_7.bin": the name is "state_7", stripping "state" leaves "_7",
            // stripping the underscore leaves "7", which parses to 7.
            filePath = filePath.Substring(this.baseName.Length);

            if (!filePath.StartsWith("_"))
            {
                return false;
            }

            filePath = filePath.Substring(1);

            return ulong.TryParse(filePath, out sequenceNumber);
        }

        /// <summary>
        /// Packs the number with its validity flag so the query can filter out non-matching files.
        /// </summary>
        private ComponentSetDirectoryManager<ulong, bool> ParseFilePath(string filePath)
        {
            ulong sequenceNumber;
            var isValid = this.TryParseSequenceNumber(filePath, out sequenceNumber);
            return new ComponentSetDirectoryManager<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
