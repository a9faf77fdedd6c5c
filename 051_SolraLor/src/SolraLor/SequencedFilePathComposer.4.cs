using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// A sequence number allocator based on information in a given directory
    /// </summary>
    internal sealed class SequencedFilePathComposer : IComposesSequencedFilePaths
    {
        /// <summary>
        /// The directoryName in which sequence-numbered files are
        /// </summary>
        private readonly string directoryName;

        /// <summary>
        /// The file name prefix numbered files have
        /// </summary>
        private readonly string prefix;

        /// <summary>
        /// The suffix numbered files have
        /// </summary>
        private readonly string extension;

        /// <summary>
        /// Constructs a composer for sequence-numbered file paths.
        /// </summary>
        /// <param name="samplePath">the path to a sample file (without sequence number)</param>
        public SequencedFilePathComposer(string samplePath)
        {
            PriroraAssert.Assert(samplePath != null);
            directoryName = Path.GetDirectoryName(samplePath);
            prefix = Path.GetFileNameWithoutExtension(samplePath);
            extension = Path.GetExtension(samplePath);
            PriroraAssert.Assert(directoryName != null && prefix != null && extension != null);
        }

        /// <summary>
        /// A enumerable of all the valid sequence numbers that exist
        /// </summary>
        /// <exception cref="Exception">underlying exceptions from System.IO</exception>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory means no numbered files yet, so an empty sequence is
                // returned instead of an error.
                if (!Directory.Exists(directoryName)) return Enumerable.Empty<ulong>();
                try
                {
                    // The query is lazy: files are read during the caller's enumeration, so this
                    // catch only covers the EnumerateFiles call, not later read errors.
                    return Directory
                        .EnumerateFiles(directoryName)
                        .Select(ParseSequenceNumber)
                        .Where(parsed => parsed.isValid)
                        .Select(parsed => parsed.sequenceNumber);
                }
                catch (Exception exception)
                {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + exception.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Example: sample path "dir/snap.xml" and sequence number 7 give "dir/snap_7.xml".
        /// </summary>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            return Path.Combine(directoryName, prefix + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Test whether the given file is a numbered file, and output the sequenceNumber.
        /// </summary>
        /// <param name="path">the path to the file to test</param>
        /// <param name="sequenceNumber">output parameter, the sequence number if this is indeed a numbered file.</param>
        /// <returns>true if this is indeed a numbered file, false otherwise</returns>
        private bool TryParseSequenceNumber(string path, out ulong sequenceNumber)
        {
            // Zero is set first because an out parameter must be assigned on every early return.
            sequenceNumber = 0;
            // must end with the specified extension
            if (!Path.GetExtension(path).Equals(extension)) return false;

            // the file name without the extension
            path = Path.GetFileNameWithoutExtension(path);
            // must begin with the specified prefix
            if (!path.StartsWith(prefix)) return false;
            // The prefix test is case-sensitive and ordinal only as StartsWith's default culture
            // rules allow; "snapshot_3.xml" does not match prefix "snap" because the next
            // character is not the separator.
            path = path.Substring(prefix.Length);

            // must begin with the specified separator
            if (!path.StartsWith("_")) return false;
            // Example: "snap_42" leaves "42", which parses to 42; an empty or negative remainder
            // fails to parse.
            path = path.Substring(1);

            // check if the remainder is a number
            return ulong.TryParse(path, out sequenceNumber);
        }

        private SymbolPaneEditor<ulong, bool> ParseSequenceNumber(string path)
        {
            bool ok = TryParseSequenceNumber(path, out var sequenceNumber);
            // The sequence number is 0 when parsing fails; callers must check the flag before
            // using it.
            return new SymbolPaneEditor<ulong, bool>(sequenceNumber, ok);
        }
    }
}
