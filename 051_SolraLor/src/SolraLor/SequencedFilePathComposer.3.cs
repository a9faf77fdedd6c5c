/*
 * Splits a template file path into directory, base name and extension, then builds numbered file
 * paths in that directory and recovers the numbers already used there. ComposeFilePath and
 * TryParseSequenceNumber mirror each other: template "log.txt" with number 7 gives "log_7.txt",
 * and parsing "log_7.txt" gives 7 back. ExistingSequenceNumbers reads the directory on every
 * access and caches nothing.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal sealed class SequencedFilePathComposer : global::PRIRORA.UtilsLib.FileRotate.IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string baseName;
        private readonly string fileExtension;

        public SequencedFilePathComposer(string filePath)
        {
            global::PRIRORA.UtilsLib.PriroraAssert.Assert(filePath != null);
            this.directory = Path.GetDirectoryName(filePath);
            this.baseName = Path.GetFileNameWithoutExtension(filePath);
            this.fileExtension = Path.GetExtension(filePath);
            // Path.GetDirectoryName returns null for a root path such as "C:\", which this
            // assertion rejects; a path without an extension gives an empty extension, not null.
            global::PRIRORA.UtilsLib.PriroraAssert.Assert(this.directory != null && this.baseName != null && this.fileExtension != null);
        }

        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory yields no numbers instead of an exception.
                if (!Directory.Exists(this.directory))
                {
                    return Enumerable.Empty<ulong>();
                }

                try
                {
                    // Any file whose name does not match the "base_number.extension" pattern is
                    // dropped, so unrelated files in the same directory are ignored.
                    return Directory
                        .EnumerateFiles(this.directory)
                        .Select(this.ParseFileName)
                        .Where(v => v.isValid)
                        .Select(v => v.sequenceNumber);
                }
                catch (Exception ex)
                {
                    // Reports the failure through the assertion, then rethrows the original
                    // exception to the caller.
                    global::PRIRORA.UtilsLib.PriroraAssert.Assert(
                        false,
                        "Exception reading initial sequence numbers: " + ex.Message);
                    throw;
                }
            }
        }

        public string ComposeFilePath(ulong sequenceNumber)
        {
            // For directory "logs", base "app", extension ".log" and number 12, this gives
            // "logs\app_12.log".
            return Path.Combine(this.directory, this.baseName + "_" + sequenceNumber + this.fileExtension);
        }

        private bool TryParseSequenceNumber(string fileName, out ulong sequenceNumber)
        {
            sequenceNumber = 0;
            string extension = Path.GetExtension(fileName);
            // string.Equals is ordinal here, so "app_3.LOG" is rejected when the template
            // extension is ".log".
            if (!extension.Equals(this.fileExtension))
            {
                return false;
            }

            fileName = Path.GetFileNameWithoutExtension(fileName);
            // After the base name is stripped, an underscore must follow. For example, "apple_3"
            // loses "app", leaving "le_3", which then fails the underscore check.
            if (!fileName.StartsWith(this.baseName))
            {
                return false;
            }

            fileName = fileName.Substring(this.baseName.Length);
            if (!fileName.StartsWith("_"))
            {
                return false;
            }

            fileName = fileName.Substring(1);
            // A number larger than ulong.MaxValue, or a non-numeric suffix, fails to parse, and
            // the file is skipped.
            return ulong.TryParse(fileName, out sequenceNumber);
        }

        /// <summary>
        /// Pairs the parsed number with its validity so the query can filter and then project; when
        /// the name is invalid, the number is 0.
        /// </summary>
        private AspectProviderPluginEventArgs<ulong, bool> ParseFileName(string fileName)
        {
            ulong sequenceNumber;
            var valid =
                this.TryParseSequenceNumber(fileName, out sequenceNumber);
            return new AspectProviderPluginEventArgs<ulong, bool>(sequenceNumber, valid);
        }
    }
}
