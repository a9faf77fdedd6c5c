/*
 * Works with files named stem_N.ext in one directory, where the directory, stem and extension come
 * from a single sample path given at construction. For example, 'c:\X\Y\Z.xml' gives directory
 * 'c:\X\Y', stem 'Z' and extension '.xml'. From these, InitialSequenceNumbers lists the N of each
 * matching file in the directory, and ComposeFilePath(7) gives 'c:\X\Y\Z_7.xml'. File names that
 * do not match are ignored rather than reported.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor.Snapshotting
{
    /// <summary>
    /// <see cref="IComposesSequencedFilePaths"/> implementation for snapshots,
    /// i.e. enumerating existing snapshot sequence numbers and composing sequenced snapshot file paths.
    /// </summary>
    sealed class SequencedFilePathComposer : IComposesSequencedFilePaths
    {
        #region private members

        private readonly string directoryPath;
        private readonly string fileNamePrefix;
        private readonly string fileExtension;

        #endregion


        #region object init.

        public SequencedFilePathComposer(
            string sequencedFilePath // an sequenced snapshot file path, e.g. 'c:\X\Y\Z_12.xml'
            )
        {
            // A null path fails here, before any Path call.
            PriroraAssert.Assert(sequencedFilePath != null);
            // GetDirectoryName gives null for a root path such as 'c:\', and the assertion below
            // catches that.
            this.directoryPath = Path.GetDirectoryName(sequencedFilePath);
            this.fileNamePrefix = Path.GetFileNameWithoutExtension(sequencedFilePath);
            this.fileExtension = Path.GetExtension(sequencedFilePath);
            PriroraAssert.Assert(this.directoryPath != null && fileNamePrefix != null && fileExtension != null);
        }

        #endregion


        #region IComposesSequencedFilePaths Implmentation

        /// <see cref="IComposesSequencedFilePaths.ExistingSequenceNumbers"/>
        public IEnumerable<ulong> InitialSequenceNumbers
        {
            get
            {
                // A bare file name has an empty directory part, which means the working folder.
                string searchDirectory = directoryPath == "" ? "." : directoryPath;

                // A missing directory gives an empty sequence instead of an exception.
                if (!Directory.Exists(searchDirectory))
                {
                    return Enumerable.Empty<ulong>();
                }

                // Only errors raised while the query is set up reach this catch. The per-file
                // parsing is deferred and runs later, when the caller enumerates, outside the try.
                try
                {
                    return
                        from filePath in Directory.EnumerateFiles(searchDirectory)

                        let tuple = ToSequenceEntry(filePath)

                        where tuple.isValid

                        select tuple.sequenceNumber;
                }
                catch (Exception x)
                {
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + x.Message);
                    throw;
                }
            }
        }

        /// <see cref="IComposesSequencedFilePaths.ComposeFilePath"/>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            // always return something even if directory does not exist
            return Path.Combine(directoryPath, fileNamePrefix + "_" + sequenceNumber + fileExtension);
        }

        #endregion

        /// <summary>
        /// Snapshot file path to sequence number resolution.
        /// </summary>
        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            // Every rejection leaves the number at 0, and the flag returned tells callers to
            // discard it.
            sequenceNumber = 0;

            // This is an ordinal, case-sensitive comparison, so with '.xml' expected, 'Z_3.XML' is
            // rejected.
            if (!Path.GetExtension(filePath).Equals(this.fileExtension))
            {
                return false;
            }
            filePath = Path.GetFileNameWithoutExtension(filePath);

            if (!filePath.StartsWith(this.fileNamePrefix))
            {
                return false;
            }
            // Trace for stem 'Z': 'Z_42.xml' keeps '.xml', leaves '_42' after the stem and '42'
            // after the underscore, and parses to 42. 'Zed_3.xml' leaves 'ed_3', which fails the
            // underscore check, and 'Z_abc.xml' fails the parse.
            filePath = filePath.Substring(this.fileNamePrefix.Length);

            if (!filePath.StartsWith("_"))
            {
                return false;
            }
            filePath = filePath.Substring(1);

            // Text that is not a number, or that lies outside the ulong range, makes TryParse
            // return false.
            return ulong.TryParse(filePath, out sequenceNumber);
        }

        private SequenceEntry<ulong, bool> ToSequenceEntry(string filePath)
        {
            // The number is paired with its validity flag so the LINQ query can filter out
            // rejected names in one pass.
            var isValid = TryParseSequenceNumber(filePath, out ulong sequenceNumber);
            return new SequenceEntry<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
