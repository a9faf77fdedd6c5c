using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// A class used to provide a <see cref="IComposesSequencedFilePaths"/> instance for SolraLor snapshots.
    /// </summary>
    internal sealed class ActivatorSettingsMemoryResolver : IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string baseFileName;
        private readonly string extension;

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        /// <param name="fullFilename">Full filename of a file with a possible sequence-number suffix.</param>
        public ActivatorSettingsMemoryResolver(string fullFilename)
        {
            this.directory = Path.GetDirectoryName(fullFilename);
            baseFileName = Path.GetFileNameWithoutExtension(fullFilename);
            extension = Path.GetExtension(fullFilename);
        }

        /// <summary>
        /// Gets the sequence of initial sequence numbers.
        /// Those numbers will used to generate the initial file paths for <see cref="SnapshotsFileManager"/> use.
        /// </summary>
        public IEnumerable<UInt64> InitialSequenceNumbers
        {
            get
            {
                // A missing directory yields an empty sequence instead of letting enumeration
                // throw.
                if (!Directory.Exists(directory)) return Enumerable.Empty<UInt64>();
                try
                {
                    // Lazy: files are listed only when the result is enumerated. An exception from
                    // that enumeration therefore surfaces at the caller, outside this try block.
                    return Directory.EnumerateFiles(directory)
                        .Select(Path.GetFileNameWithoutExtension)
                        .Where(HasBaseFileName)
                        .Select(ParseSequencedFileName)
                        .Where(entry => entry.isValid)
                        .Select(entry => entry.sequenceNumber);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Composes a file path given a file sequence number.
        /// </summary>
        /// <param name="sequenceNumber">File sequence number.</param>
        /// <returns>Composed file path.</returns>
        public String ComposeFilePath(UInt64 sequenceNumber)
        {
            // For "snap.dat" in C:\s with number 7 this gives C:\s\snap_7.dat.
            return Path.Combine(directory, baseFileName + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Only the text after the base name and its underscore is parsed, and it must be digits
        /// only. "snap_12b3" is skipped, and digits inside the base name are ignored. With no
        /// digits, the empty string fails to parse and the file is skipped.
        /// </summary>
        private bool TryParseSequenceNumber(string fileName, ref UInt64 sequenceNumber)
        {
            // Ensure core given file's name starts with current's known name..
            if (!fileName.StartsWith(this.baseFileName + "_")) return false;

            // Make sure the sequence number exists and it's a valid unsigned 64-bits-long integer format string..
            return UInt64.TryParse(fileName.Substring(this.baseFileName.Length + 1),
                NumberStyles.None, CultureInfo.InvariantCulture, out sequenceNumber);
        }

        /// <summary>
        /// Check if a given sequence number prefixed file's name is valid
        /// </summary>
        /// <param name="fileName">Sequence number prefixed file's name</param>
        /// <returns>True if the given file's name has a valid sequencing, false otherwise.</returns>
        private bool HasBaseFileName(string fileName)
        {
            // Assume the _123 (underscored) postfix as part of the file name and not a file extension..
            return fileName.StartsWith(baseFileName);
        }

        /// <summary>
        /// Constructs a <see cref="OptionsSettingsMemoryResolver{UInt64, Boolean}"/> from a given file name.
        /// </summary>
        /// <param name="fileName">File name, may contain sequence number postfix.</param>
        /// <returns>The sequence number of a could-be-sequenced file name and whether it is valid.</returns>
        private OptionsSettingsMemoryResolver<UInt64, Boolean> ParseSequencedFileName(string fileName)
        {
            // Left at zero when parsing fails, so an invalid entry still carries a number. Only
            // the isValid filter keeps it out of the results.
            UInt64 sequenceNumber = 0;
            Boolean isValid = TryParseSequenceNumber(fileName, ref sequenceNumber);
            return new OptionsSettingsMemoryResolver<UInt64, Boolean>(sequenceNumber, isValid);
        }
    }
}
