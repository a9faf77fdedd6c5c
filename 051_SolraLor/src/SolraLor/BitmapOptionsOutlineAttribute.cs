using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
    /// <summary>
    /// This sealed class implements the <see cref="IComposesSequencedFilePaths" /> interface by listing existing files with
    /// a certain file name and extension format.
    /// </summary>
    internal sealed class BitmapOptionsOutlineAttribute : IComposesSequencedFilePaths
    {
        /// <summary>
        /// Initialise a fixed instance of the <see cref="BitmapOptionsOutlineAttribute" /> class.
        /// </summary>
        /// <param name="absoluteFilePath">The file path to list files of.</param>
        /// <remarks>
        /// This object uses the directory name as the directory it lists files of, the file name (without the extension) for the base
        /// file name, and the file extension as that of the files it is enumerating.
        /// </remarks>
        public BitmapOptionsOutlineAttribute(string absoluteFilePath)
        {
            PriroraAssert.Assert(absoluteFilePath != null);
            // GetDirectoryName returns null for a root path such as "C:\", which the assert below
            // reports.
            this.directoryPath = Path.GetDirectoryName(absoluteFilePath);
            this.baseFileName = Path.GetFileNameWithoutExtension(absoluteFilePath);
            // Extension keeps its leading dot, so "C:\logs\app.log" gives directory "C:\logs",
            // base "app" and extension ".log".
            this.fileExtension = Path.GetExtension(absoluteFilePath);

            // Very basic checks
            PriroraAssert.Assert(this.directoryPath != null  &&  this.baseFileName != null  &&  this.fileExtension != null);
        }

        /// <summary>
        /// Enumerates the sequence numbers that were found in an initial traversal of the directory.
        /// </summary>
        public IEnumerable<ulong> ExistingSequenceNumbers
        {
            get
            {
                // A missing directory yields no sequence numbers rather than an exception.
                if (!Directory.Exists(this.directoryPath))
                    return Enumerable.Empty<ulong>();

                try
                {
                    // EnumerateFiles is lazy, so an exception during iteration is thrown where the
                    // sequence is consumed, outside this try; only errors raised while starting
                    // the enumeration reach the catch.
                    return Directory.EnumerateFiles(this.directoryPath).Select(this.ParseFilePath).Where(fileInfo => fileInfo.isValid).Select(fileInfo => fileInfo.sequenceNumber);
                }
                catch (Exception ex)
                {
                    // The assert reports the failure, then the exception is rethrown unchanged.
                    PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Compose the specified file path for a specific sequence number.
        /// </summary>
        /// <param name="sequenceNumber">The sequence number to yield a file path for.</param>
        /// <returns>The specified file path for a sequence number.</returns>
        public string ComposeFilePath(ulong sequenceNumber)
        {
            // For "C:\logs\app.log" and 7 this gives "C:\logs\app_7.log"; TryParseFilePath
            // reverses the format and yields 7.
            return Path.Combine(this.directoryPath, this.baseFileName + "_" + sequenceNumber.ToString() + this.fileExtension);
        }

        /// <summary>
        /// Try to parse the sequence number from an enumerated file path. 
        /// </summary>
        /// <param name="absoluteFilePath">The file path to try to parse.</param>
        /// <param name="sequenceNumber">The sequence number of the file path.</param>
        /// <returns>Whether the file path follows the required pattern.</returns>
        private bool TryParseFilePath(string absoluteFilePath, out ulong sequenceNumber)
        {
            // Because sequenceNumber is an "out" value, we have to set its value.
            sequenceNumber = 0;

            // Check the extension is the same as that of the files we are enumerating.
            if (!Path.GetExtension(absoluteFilePath).Equals(this.fileExtension))
                return false;

            // This expression will check that the file begins with the base file name, and ends with: _(sequenceNumber).(fileExtension)
            absoluteFilePath = Path.GetFileNameWithoutExtension(absoluteFilePath);

            // If the file doesn't start with the base file name of the log files we're enumerating, this is immediately not valid.
            if (!absoluteFilePath.StartsWith(this.baseFileName))
                return false;

            // Remove the base file name from the beginning of the absoluteFilePath
            absoluteFilePath = absoluteFilePath.Substring(this.baseFileName.Length);

            // If WHAT IS LEFT doesn't start with an underscore, we have "failed" a consistency check for the file name we're parsing.
            if (!absoluteFilePath.StartsWith("_"))
                return false;

            // Remove the underscore from the filename
            absoluteFilePath = absoluteFilePath.Substring(1);
            
            // If we can parse an unsigned long, that is the sequence number format we want to return.  If we can't, this is an invalid log file.
            return ulong.TryParse(absoluteFilePath, out sequenceNumber);
        }

        /// <summary>
        /// Wraps TryParseFilePath so it can be used inside a LINQ Select, which cannot take an out
        /// parameter.
        /// </summary>
        private (bool isValid, ulong sequenceNumber) ParseFilePath(string absoluteFilePath)
        {
            bool isValid;
            ulong sequenceNumber;
            isValid = this.TryParseFilePath(absoluteFilePath, out sequenceNumber);
            return (isValid: isValid, sequenceNumber: sequenceNumber);
        }

        private readonly string directoryPath;
        private readonly string baseFileName;
        private readonly string fileExtension;
    }
}
