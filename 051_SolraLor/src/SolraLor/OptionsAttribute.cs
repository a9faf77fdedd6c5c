using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
	/// <summary>
	/// Produces file paths based on configuration supplied at construction time.
	/// </summary>
	internal sealed class OptionsAttribute : IComposesSequencedFilePaths
	{
		readonly string directory;
		/// <summary>
		/// The filename, minus any extension and any sequence appendix.
		/// </summary>
		readonly string baseFileName;
		/// <summary>
		/// The extension name of the files.
		/// </summary>
		readonly string extension;


		/// <summary>
		/// Creates an instance of the object. 
		/// The directory holding files as specified by <paramref name="filenamePattern"/> may or may not yet exist.
		/// </summary>
		/// <param name="filenamePattern">The absolute path name of a file.</param>
		public OptionsAttribute(string filenamePattern)
		{
			PriroraAssert.Assert(null != filenamePattern);
			// For example, "C:\snaps\state.snap" gives directory "C:\snaps", base name "state" and
			// extension ".snap".
			directory = Path.GetDirectoryName(filenamePattern);
			baseFileName = Path.GetFileNameWithoutExtension(filenamePattern);
			extension = Path.GetExtension(filenamePattern);
			PriroraAssert.Assert(directory != null && baseFileName != null && extension != null);
		}


		/// <summary>
		/// Returns the sequence numbers of existing files.
		/// </summary>
		/// <returns>The sequence numbers of already existing files.</returns>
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
					// The query runs lazily, so directory errors thrown while enumerating escape
					// this try block.
					return from parseResult in Directory.EnumerateFiles(directory).Select(ParseFilePath)
						   where parseResult.isValid
						   select parseResult.sequenceNumber;
				}
				catch (Exception ex)
				{
					PriroraAssert.Assert(false, "Exception reading initial sequence numbers: " + ex.Message);
					throw;
				}
			}
		}


		/// <summary>
		/// Compose the file path for the given sequence number, according to the rules supplied at construction time.
		/// For each invocation, each call to any of the members of <see cref="ExistingSequenceNumbers"/> must be
		/// based on the original state of the directory contents (which is why this interface doesn't support adding
		/// new file paths).
		/// </summary>
		/// <param name="sequenceNumber">The sequence number to compose a file path for.</param>
		/// <returns>Returns a fully qualified path to the file corresponding to <paramref name="sequenceNumber"/>.
		/// </returns>
		public string ComposeFilePath(ulong sequenceNumber)
		{
			// For example, sequence 7 gives "C:\snaps\state_7.snap"; the number has no padding.
			return Path.Combine(directory, baseFileName + "_" + sequenceNumber + extension);
		}


		private bool TryParseSequenceNumber(string filePath, out ulong sequenceNumber)
		{
			sequenceNumber = 0;
			// The extension comparison is ordinal and case-sensitive, so "state_1.SNAP" is not
			// counted.
			if (!Path.GetExtension(filePath).Equals(extension))
			{
				return false;
			}
			filePath = Path.GetFileNameWithoutExtension(filePath);
			// For example, "state_12" passes here, "_12" passes the underscore check, and 12 is
			// parsed; "state_x" or "state_-1" fails the parse.
			if (!filePath.StartsWith(baseFileName))
			{
				return false;
			}
			filePath = filePath.Substring(baseFileName.Length);
			if (!filePath.StartsWith("_"))
			{
				return false;
			}
			filePath = filePath.Substring(1);
			// The out value is 0 on failure, which ParseFilePath carries with a false flag.
			return ulong.TryParse(filePath, out sequenceNumber);
		}


		/// <summary>
		/// Returns a pair of results. If the flag is true, the file path belongs to the snapshot files, in which case
		/// the sequence number is filled in as well. Otherwise the file path is irrelevant to snapshotting, and the
		/// sequence number isn't to be used.
		/// </summary>
		private ProjectLoader<ulong, bool> ParseFilePath(string filePath)
		{
			var listLoaded = TryParseSequenceNumber(filePath, out var sequenceNumber);
			return new ProjectLoader<ulong, bool>(sequenceNumber, listLoaded);
		}
	}
}
