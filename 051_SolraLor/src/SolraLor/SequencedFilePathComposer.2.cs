/*
 * Maps one file path to numbered sibling files and back. The constructor splits the path into
 * directory, base name and extension. ComposeFilePath puts "_" and a number between the base name
 * and the extension. ExistingSequenceNumbers scans the same directory and keeps only the file
 * names that TryParseSequenceNumber can turn back into a number.
 */
namespace SolraLor {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.FileRotate;
    internal sealed class SequencedFilePathComposer : IComposesSequencedFilePaths {
        private readonly string directory;
        private readonly string fileNameBase;
        private readonly string extension;
        public SequencedFilePathComposer(string filePath) {
            PriroraAssert.Assert(filePath != null);
            directory = Path.GetDirectoryName(filePath);
            fileNameBase = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);
            // Path.GetDirectoryName returns null for a root path, so this check rejects paths that
            // have no parent directory.
            PriroraAssert.Assert(directory != null && fileNameBase != null && extension != null);
        }
        public IEnumerable<ulong> ExistingSequenceNumbers {
            get {
                // A directory that does not exist yet means no numbered files, so the result is an
                // empty sequence rather than an exception.
                if (!Directory.Exists(directory)) {
                    return Enumerable.Empty<ulong>();
                }
                try {
                    // The query is lazy, so files are listed only when the caller enumerates the
                    // result. Names that do not match the pattern are dropped, not reported.
                    return Directory.EnumerateFiles(directory).Select(ParseFilePath).Where(parsed => parsed.isValid).Select(parsed => parsed.sequenceNumber);
                } catch (Exception exception) {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + exception.Message);
                    throw;
                }
            }
        }
        /// <summary>
        /// For a composer built from "logs/app.txt", sequence number 7 gives "logs/app_7.txt".
        /// </summary>
        public string ComposeFilePath(ulong sequenceNumber) {
            return Path.Combine(directory, fileNameBase + "_" + sequenceNumber + extension);
        }
        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber) {
            sequenceNumber = 0;
            // string.Equals compares ordinally and with case, so ".TXT" does not match ".txt".
            if (!Path.GetExtension(filePath).Equals(extension)) {
                return false;
            }
            filePath = Path.GetFileNameWithoutExtension(filePath);
            if (!filePath.StartsWith(fileNameBase)) {
                return false;
            }
            // For "app_12.txt" the base "app" is cut off, which leaves "_12". The underscore is
            // then removed and "12" is parsed.
            filePath = filePath.Substring(fileNameBase.Length);
            if (!filePath.StartsWith("_")) {
                return false;
            }
            filePath = filePath.Substring(1);
            return ulong.TryParse(filePath, out sequenceNumber);
        }
        private QueueHelperConditionSet<ulong, bool> ParseFilePath(string filePath) {
            // On a failed parse sequenceNumber stays 0, and the isValid flag lets the caller
            // filter such entries out.
            var isValid = TryParseSequenceNumber(filePath, out var sequenceNumber);
            return new QueueHelperConditionSet<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
