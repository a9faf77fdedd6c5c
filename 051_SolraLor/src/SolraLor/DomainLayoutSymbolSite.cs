/*
 * Maps a base file path such as logs/data.txt to numbered siblings such as logs/data_7.txt and
 * back, as an IComposesSequencedFilePaths. The constructor splits the path once into directory,
 * name prefix and extension. ComposeFilePath joins these parts with an underscore and the number.
 * ExistingSequenceNumbers scans the directory and keeps only the file names that parse back into
 * that shape.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    internal sealed class DomainLayoutSymbolSite: IComposesSequencedFilePaths
    {
        private readonly string directoryPath;
        private readonly string fileNamePrefix;
        private readonly string extension;

        public DomainLayoutSymbolSite(string filePath)
        {
            PriroraAssert.Assert(filePath != null);
            this.directoryPath = Path.GetDirectoryName(filePath);
            fileNamePrefix = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);
            PriroraAssert.Assert(this.directoryPath != null && fileNamePrefix != null && extension != null);
        }


        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory yields an empty sequence instead of an exception.
                if (!Directory.Exists(directoryPath)) return Enumerable.Empty<ulong>();
                try
                {
                    // Files with another prefix or extension fail to parse and are filtered out by
                    // isValid. The query is evaluated again each time the result is enumerated.
                    return from filePath in Directory.EnumerateFiles(directoryPath)
                           select ParseFilePath(filePath) into partialRes
                           where partialRes.isValid
                           select partialRes.sequenceNumber;
                }
                catch (System.Exception ex)
                {
                    // The assertion reports the failure, and the rethrow still passes the
                    // exception to the caller.
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + ex.Message);
                    throw;
                }
            }
        }

        public string ComposeFilePath(ulong sequenceNumber)
        {
            // Example: sequence number 7 with prefix data and extension .txt gives
            // logs/data_7.txt.
            return Path.Combine(directoryPath, fileNamePrefix + "_" + sequenceNumber.ToString() + extension);
        }

        private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
        {
            sequenceNumber = 0;
            // Trace for logs/data_12.txt: the extension .txt matches, the name data_12 has the
            // prefix data removed to leave _12, the underscore is removed to leave 12, and that
            // parses to 12. A file named database_1.txt is rejected because base_1 does not start
            // with an underscore.
            if (!Path.GetExtension(filePath).Equals(extension)) return false;
            filePath = Path.GetFileNameWithoutExtension(filePath);
            if (!filePath.StartsWith(this.fileNamePrefix)) return false;
            filePath = filePath.Substring(this.fileNamePrefix.Length);
            if (!filePath.StartsWith("_")) return false;
            filePath = filePath.Substring(1);
            return ulong.TryParse(filePath, out sequenceNumber);
        }

        /// <summary>
        /// Packs the number and the parse flag into one value, so the query can filter on isValid
        /// before it selects sequenceNumber. When parsing fails, the number is 0 and is dropped by
        /// that filter.
        /// </summary>
        private PartitionSetSymbolSite<ulong, bool> ParseFilePath(string filePath)
        {
            bool isValid;
            ulong theSequenceNumber;
            isValid = TryParseSequenceNumber(filePath, out theSequenceNumber);
            return new PartitionSetSymbolSite<ulong, bool>(theSequenceNumber, isValid);
        }
    }

}
