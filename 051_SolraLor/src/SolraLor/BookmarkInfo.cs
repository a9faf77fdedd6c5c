/*
 * Works out file paths of the form directory/base_N.extension from one template path and finds
 * which sequence numbers N already exist on disk. The constructor splits the template into
 * directory, base name and extension, and both ComposeFilePath and the parsing helpers rebuild or
 * take apart names using those three parts. For example, a template "C:\logs\book.dat" gives
 * "C:\logs", "book" and ".dat", so ComposeFilePath(7) yields "C:\logs\book_7.dat".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    internal sealed class BookmarkInfo : IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string fileNameBase;
        private readonly string extension;

        public BookmarkInfo(string filePath)
        {
            PriroraAssert.Assert(filePath != null);
            directory = Path.GetDirectoryName(filePath);
            fileNameBase = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);
            PriroraAssert.Assert(
                directory != null && fileNameBase != null && extension != null);
        }

        /// <summary>
        /// Yields nothing when the directory is missing; otherwise the query is deferred, so the
        /// files are listed and parsed only when the caller enumerates it.
        /// </summary>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                if (!Directory.Exists(directory))
                {
                    return Enumerable.Empty<ulong>();
                }
                try
                {
                    return
                        Directory.EnumerateFiles(directory).Select(ParseFilePath).Where(
                            x => x.isValid).Select(x => x.sequenceNumber);
                }
                catch (Exception e)
                {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + e.Message);
                    throw;
                }
            }
        }

        public string ComposeFilePath(ulong sequenceNumber)
        {
            return Path.Combine(directory, fileNameBase + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Peels the name apart step by step; e.g. "book_12.dat" loses ".dat", then "book", then
        /// "_", leaving "12", which parses to 12, while "book12.dat" fails at the underscore check.
        /// </summary>
        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            sequenceNumber = 0;
            // The extension match is an exact, case-sensitive string comparison.
            if (!Path.GetExtension(filePath).Equals(extension))
            {
                return false;
            }
            filePath = Path.GetFileNameWithoutExtension(filePath);
            if (!filePath.StartsWith(fileNameBase))
            {
                return false;
            }
            filePath = filePath.Substring(fileNameBase.Length);
            if (!filePath.StartsWith("_"))
            {
                return false;
            }
            filePath = filePath.Substring(1);
            // Fails on anything that is not a non-negative whole number that fits in a ulong, such
            // as "abc" or "-3".
            return ulong.TryParse(filePath, out sequenceNumber);
        }

        /// <summary>
        /// Pairs the number with its validity so the property's query can filter on validity; the
        /// number is 0 whenever the name did not match.
        /// </summary>
        private SymbolEventArgs<ulong, bool> ParseFilePath(string filePath)
        {
            bool isValid;
            ulong sequenceNumber;
            isValid = TryParseSequenceNumber(filePath, out sequenceNumber);
            return new SymbolEventArgs<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
