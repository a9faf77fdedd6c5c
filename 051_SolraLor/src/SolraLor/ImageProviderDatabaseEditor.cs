/*
 * Composes numbered file paths of the form directory/baseName_N.ext and finds the sequence numbers
 * already present on disk. The constructor splits one template path into its parts,
 * ComposeFilePath rebuilds a path from a number, and ExistingSequenceNumbers runs each file in the
 * directory through TryParseSequenceNumber, keeping only the names that match the template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    internal sealed class ImageProviderDatabaseEditor : IComposesSequencedFilePaths
    {
        readonly string directory;
        readonly string baseName;
        readonly string extension;

        /// <summary>
        /// For "logs/app.txt" this gives directory "logs", baseName "app" and extension ".txt".
        /// </summary>
        public ImageProviderDatabaseEditor(string filePath)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(filePath != null);

            this.directory = Path.GetDirectoryName(filePath);
            this.baseName = Path.GetFileNameWithoutExtension(filePath);
            this.extension = Path.GetExtension(filePath);

            PRIRORA.UtilsLib.PriroraAssert.Assert(this.directory != null && this.baseName != null && this.extension != null);
        }

        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory yields no numbers rather than an exception.
                if (!Directory.Exists(directory))
                    return Enumerable.Empty<ulong>();

                try
                {
                    // Numbers come back in directory enumeration order, not sorted, and files that
                    // do not match are dropped.
                    return Directory.EnumerateFiles(directory)
                        .Select(filePath =>
                        {
                            bool isValid = TryParseSequenceNumber(filePath, out ulong sequenceNumber);
                            return new { sequenceNumber, isValid };
                        })
                        .Where(candidate => candidate.isValid)
                        .Select(candidate => candidate.sequenceNumber);
                }
                catch (Exception ex)
                {
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + ex.Message);

                    throw;
                }
            }
        }

        /// <summary>
        /// With the template above, ComposeFilePath(7) gives "logs/app_7.txt".
        /// </summary>
        public string ComposeFilePath(ulong sequenceNumber) => Path.Combine(directory, baseName + "_" + sequenceNumber + extension);

        /// <summary>
        /// Trace for "app_12.txt": the extension matches, the stem is "app_12", "_12" is left after
        /// the base name, then "12" parses to 12. "apple_3.txt" fails because "le_3" has no leading
        /// underscore, and "app_x.txt" fails in the parse.
        /// </summary>
        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            sequenceNumber = 0;

            // First, check the extensions.
            if (!Path.GetExtension(filePath).Equals(this.extension)) // GetExtension already includes the preceding dot.
                return false;

            // Then, get the version number.
            filePath = Path.GetFileNameWithoutExtension(filePath);

            if (!filePath.StartsWith(this.baseName))
                return false;

            filePath = filePath.Substring(this.baseName.Length);

            if (!filePath.StartsWith("_"))
                return false;

            filePath = filePath.Substring(1);

            // Finally, try parsing that.
            return ulong.TryParse(filePath, out sequenceNumber);
        }
    }
}
