using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// Can compose SolraLor snapshots file paths based on an initial file name.
    /// The initial file name will be used as the base file name and a file-rotate will be performed suffixing the filename with an index.
    /// </summary>
    internal sealed class ProjectProviderActivityService : IComposesSequencedFilePaths
    {
        private readonly string directory;
        private readonly string baseFileName;
        private readonly string extension;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="initialFileName">The initial snapshot file name, file-rotates will add a suffix with and index</param>
        public ProjectProviderActivityService(string initialFileName)
        {
            // Directory may be empty for a bare file name; the working directory is then used.
            var initialDirectory = Path.GetDirectoryName(initialFileName);
            this.directory = string.IsNullOrEmpty(initialDirectory) ? "." : initialDirectory;
            baseFileName = Path.GetFileNameWithoutExtension(initialFileName);
            extension = Path.GetExtension(initialFileName);
        }

        /// <summary>
        /// Gets the sequence numbers of the existing snapshot files.
        /// </summary>
        public IEnumerable<ulong> InitialSequenceNumbers
        {
            get
            {
                if (!Directory.Exists(directory))
                    return Enumerable.Empty<ulong>();

                try
                {
                    // Deferred query: the files are enumerated only when the caller iterates,
                    // after this catch has already been left.
                    return from a in Directory.EnumerateFiles(directory).Select(Path.GetFileNameWithoutExtension)
                                .Where(HasBaseFileName)
                                .Select(ParseFileName)
                                .Where(x => x.isValid)
                                .Select(x => x.sequenceNumber)
                           select a;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>Composes a file path to the initial snapshot file</summary>
        /// <param name="sequenceNumber">The sequenceNumber</param>
        /// <returns>Returns a file path</returns>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            // Example: "C:\s\net.xml" with sequence 7 gives "C:\s\net_7.xml".
            return Path.Combine(directory, baseFileName + "_" + sequenceNumber + extension);
        }

        /// <summary>
        /// Checks if the provided file name is snapshot file. Such a file should be of the form NameForInitialFile_[0-9]*.xml
        /// </summary>
        /// <param name="fileName">The file name to check (excluding directory and extension)</param>
        /// <param name="sequenceNumber">The sequence number contained in the file name, only valid when retuning true.</param>
        /// <returns>Returns true if the provided file name is a snapshot file</returns>
        private bool TryParseSequenceNumber(string fileName, ref ulong sequenceNumber)
        {
            // A prefix match alone also admits longer names such as "netOld_3"; for "net" that
            // gives sequence 3.
            if (!fileName.StartsWith(this.baseFileName))
                return false;

            return
                ulong.TryParse(new string(fileName.Substring(this.baseFileName.Length).SkipWhile(x => !char.IsDigit(x)).TakeWhile(char.IsDigit).ToArray()),
                    out sequenceNumber);
        }

        private bool HasBaseFileName(string fileName)
        {
            return fileName.StartsWith(baseFileName);
        }

        private PluginActivityService<ulong, bool> ParseFileName(string fileName)
        {
            // Read only when the parse succeeds; failed names are filtered out on isValid.
            ulong sequenceNumber = 0;
            var isValid = TryParseSequenceNumber(fileName, ref sequenceNumber);

            return new PluginActivityService<ulong, bool>(sequenceNumber, isValid);
        }
    }
}
