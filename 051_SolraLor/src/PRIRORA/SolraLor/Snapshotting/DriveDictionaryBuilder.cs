/*
 * Turns one file path into a directory, a name prefix and an extension, then uses them both to
 * build numbered file paths of the form prefix_N.ext and to find the numbers already present on
 * disk. InitialSequenceNumbers lists the directory and keeps files whose name, with its extension
 * removed, starts with the prefix. It then reads the first run of digits after that prefix as the
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib.FileRotate;

namespace PRIRORA.SolraLor.Snapshotting
{
  sealed class DriveDictionaryBuilder : IComposesSequencedFilePaths
  {
    readonly string directoryPath;
    readonly string fileNamePrefix;
    readonly string extension;
    public DriveDictionaryBuilder(string filePath)
    {
      // For "data/snap.bin" the three fields become "data", "snap" and ".bin"; a bare "snap.bin"
      // gives an empty directory.
      directoryPath = Path.GetDirectoryName(filePath);
      fileNamePrefix = Path.GetFileNameWithoutExtension(filePath);
      extension = Path.GetExtension(filePath);
    }
    public IEnumerable<UInt64> InitialSequenceNumbers
    {
      get
      {
        // An empty directory part means the current directory.
        string searchDirectory = directoryPath == "" ? "." : directoryPath;
        if (!Directory.Exists(searchDirectory))
          return Enumerable.Empty<ulong>();
        try
        {
          // The extension is not compared, and the query runs anew each time the result is
          // enumerated. As an example, "snapshot_12" also matches the prefix "snap": the remainder
          // "shot_12" yields 12.
          return from file in Directory.EnumerateFiles(searchDirectory).Select(Path.GetFileNameWithoutExtension)
           where file.StartsWith(fileNamePrefix)
           select ParseFileName(file)
           into result where result.isValid select result.sequenceNumber;
        }
        catch (Exception)
        {
          throw;
        }
      }
    }
    /// <see cref="IComposesSequencedFilePaths.ComposeFilePath"/>
    public string ComposeFilePath(UInt64 sequenceNumber)
    {
      // ComposeFilePath(7) with the fields above gives "data/snap_7.bin", using the platform's
      // path separator.
      return Path.Combine(directoryPath, fileNamePrefix + "_" + sequenceNumber + extension);
    }
    private bool TryParseSequenceNumber(string fileName, ref UInt64 sequenceNumber)
    {
      if (!fileName.StartsWith(fileNamePrefix))
        return false;
      // Non-digits after the prefix are skipped, and only the first contiguous digit run is kept.
      // No digits, or a value too large for UInt64, makes TryParse fail.
      var digits = fileName.Substring(fileNamePrefix.Length).SkipWhile(o => !char.IsDigit(o)).TakeWhile(char.IsDigit).ToArray();
      return UInt64.TryParse(new string(digits), out sequenceNumber);
    }
    private LineManagerBuilder<UInt64, bool> ParseFileName(string fileName)
    {
      // On a failed parse the number stays 0, and the flag marks the pair invalid.
      UInt64 at = 0;
      bool isValid = TryParseSequenceNumber(fileName, ref at);
      return new LineManagerBuilder<UInt64, bool>(at, isValid);
    }
  }
}
