using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	/// <summary>
	/// 	<see cref="IComposesSequencedFilePaths" /> used for creating snapshotter
	/// 	files, which respect the UtilsLib file convention, that is fileName_seqNum.extension.
	/// </summary>
	internal sealed class PaneSettings : IComposesSequencedFilePaths
	{
		public PaneSettings(string filePath)
		{
            directoryPath = Path.GetDirectoryName(filePath);
            fileName = Path.GetFileNameWithoutExtension(filePath);
            extension = Path.GetExtension(filePath);
		}

		public IEnumerable<ulong> InitialSequenceNumbers
		{
			get
			{
                // A missing directory yields an empty sequence instead of throwing.
                string searchDirectory = directoryPath == "" ? "." : directoryPath;
                if (!Directory.Exists(searchDirectory)) { return Enumerable.Empty<ulong>(); }

				try
				{
					// Lazy: the files are listed and parsed only when the caller enumerates the
					// result, not when this getter runs.
					return
                        (from file in Directory.EnumerateFiles(searchDirectory)
                         select Path.GetFileNameWithoutExtension(file))
                        .Where(HasFileNamePrefix)
                        .Select(ParseFileName)
                        .Where(c => c.isValid)
                        .Select(c => c.sequenceNumber);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		public string ComposeFilePath(ulong sequenceNumber)
		{
			// For "C:\snaps\net.dat" and 7 this gives "C:\snaps\net_7.dat".
			return Path.Combine(directoryPath, fileName + "_" + sequenceNumber + extension);
		}

		/// <summary>
		/// 	Determines if the file name starts with the base file name and is followed by a valid sequence number.
		/// </summary>
		/// <param name="stringRepresentation">    </param>
		/// <param name="sequenceNumber">          </param>
		/// <returns> </returns>
		private bool TryParseSequenceNumber(String stringRepresentation, ref ulong sequenceNumber)
		{
			// This prefix test is case-sensitive and culture-sensitive; "Net_1" does not match
			// "net".
			if (!stringRepresentation.StartsWith(fileName)) return false;
			// Non-digits after the prefix are skipped, then the first run of digits is parsed.
			// "net_12" and "net-12x" give 12. "netbackup_3" also gives 3. No digits means an empty
			// string, so TryParse fails. A run too big for ulong also fails.
			return ulong.TryParse(new string((from x in stringRepresentation.Substring(fileName.Length).SkipWhile(c => !Char.IsDigit(c)).TakeWhile(Char.IsDigit) select x).ToArray()),
				out sequenceNumber);
		}


        /// <summary>
        /// True, if the name starts with the base file name.
        /// </summary>
        /// <param name="stringRepresentation"></param>
        /// <returns></returns>
		private bool HasFileNamePrefix(string stringRepresentation)
		{
            return stringRepresentation.StartsWith(fileName);
        }

		/// <summary>
		/// </summary>
		/// <param name="filename"> </param>
		/// <returns> </returns>
		private DatabaseCollection<ulong, bool> ParseFileName(string filename)
		{
			//Handles wrong sequence number format, only consider valid numbered files
			var num = 0UL;
			var isSequenceNumber = TryParseSequenceNumber(filename, ref num);
			// The number is kept even when it did not parse; callers must filter on the flag.
			return new DatabaseCollection<ulong, bool>(num, isSequenceNumber);
		}

		#region Implementation

        private readonly string directoryPath;
        private readonly string fileName;
        private readonly string extension;

		#endregion
	}
}
