/*
 * Splits a file path template into directory, name prefix and extension, then builds and reads
 * back names of the form prefix_N.ext in that directory. ComposeFilePath places the number between
 * prefix and extension, and ExistingSequenceNumbers keeps only directory entries that
 * TryParseSequenceNumber accepts, so both sides agree on one name shape. For template
 * "snaps/net.dat" and number 7 the composed path is "snaps/net_7.dat", which parses back to 7.
 */
namespace SolraLor;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// File paths generator for snapshot files.
/// </summary>
internal sealed class FunctionSerializer : IComposesSequencedFilePaths
{
    private readonly string directory;
    private readonly string fileNamePrefix;
    private readonly string extension;

    /// <summary>
    /// SnapshotFilePathsComposer constructor.
    /// </summary>
    /// <param name="filepathTemplate">Template for filepaths generated.</param>
    public FunctionSerializer(string filepathTemplate)
    {
        PriroraAssert.Assert(filepathTemplate != null);

        directory = Path.GetDirectoryName(filepathTemplate);
        fileNamePrefix = Path.GetFileNameWithoutExtension(filepathTemplate);
        extension = Path.GetExtension(filepathTemplate);

        // GetDirectoryName yields null for a root path, so a template like that fails this check.
        PriroraAssert.Assert((directory != null) && (fileNamePrefix != null) && (extension != null));
    }

    /// <summary>
    /// Gets the existing snapshot files' sequence numbers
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
                // The Select and Where steps run as the caller iterates, so each pass reflects the
                // directory contents at that moment.
                return from fileName in Directory.EnumerateFiles(directory)
                       select ParseSequenceNumber(fileName) into sequenceNumber
                       where sequenceNumber.isValid
                       select sequenceNumber.sequenceNumber;
            }
            catch (System.Exception exc)
            {
                PriroraAssert.Assert(false, $"Exception reading initial sequence numbers: {exc.Message}");
                throw;
            }
        }
    }

    /// <summary>
    /// Composes a new filepath with the specified sequence number.
    /// </summary>
    /// <param name="sequenceNumber">Sequence number of filepath to create</param>
    /// <returns>The newly created filepath.</returns>
    public string ComposeFilePath(ulong sequenceNumber) =>
        Path.Combine(directory, $"{fileNamePrefix}_{sequenceNumber}{extension}");

    private bool TryParseSequenceNumber(string filename, out ulong sequenceNumber)
    {
        // On any rejection the out value stays zero; ParseSequenceNumber pairs it with false so
        // the query drops it.
        sequenceNumber = 0;

        // string.Equals compares ordinally, so ".DAT" does not match ".dat".
        if (!Path.GetExtension(filename).Equals(extension))
        {
            return false;
        }

        filename = Path.GetFileNameWithoutExtension(filename);

        if (!filename.StartsWith(fileNamePrefix))
        {
            return false;
        }

        // For "net_12.dat" with prefix "net", this leaves "_12"; "net12.dat" is then rejected by
        // the underscore check.
        filename = filename.Substring(fileNamePrefix.Length);

        if (!filename.StartsWith("_"))
        {
            return false;
        }

        filename = filename.Substring(1);

        // ulong.TryParse rejects signs, letters and values above ulong.MaxValue, so "net_-1.dat"
        // and "net_x.dat" are skipped.
        return ulong.TryParse(filename, out sequenceNumber);
    }

    /// <summary>
    /// Returns the number and its validity flag together so one LINQ query can both filter and
    /// project.
    /// </summary>
    private IconCollection<ulong, bool> ParseSequenceNumber(string filename)
    {
        bool isValid = TryParseSequenceNumber(filename, out ulong sequenceNumber);
        return new(sequenceNumber, isValid);
    }
}
