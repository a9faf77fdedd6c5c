/*
 * Composes and discovers numbered file paths from one base path. The base is split into directory,
 * name and extension, and a sequence number is inserted as name_N. Files already in that directory
 * are scanned to recover the numbers in use. Discovery parses the first run of digits after the
 * base name, so it also accepts names the composer would not produce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PRIRORA.UtilsLib.FileRotate;

namespace SolraLor
{
#pragma warning disable 618 // Type or member is obsolete
    internal sealed class StoreSiteConditionInfo : IComposesSequencedFilePaths
#pragma warning restore 618
    {
        #region Fields

        private readonly string activeManager;
        private readonly string wrapperSet;
        private readonly string outputDisposed;

        #endregion Fields

        #region Constructors

        public StoreSiteConditionInfo(string activeManager)
        {
            // Path.GetDirectoryName yields an empty directory part for a bare file name;
            // InitialSequenceNumbers then searches the current directory.
            this.activeManager = Path.GetDirectoryName(activeManager);
            this.wrapperSet = Path.GetFileNameWithoutExtension(activeManager);
            this.outputDisposed = Path.GetExtension(activeManager);
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<ulong> InitialSequenceNumbers
        {
            get
            {
                string searchDirectory = activeManager == "" ? "." : activeManager;
                if (!Directory.Exists(searchDirectory))
                    return Enumerable.Empty<ulong>();

                try
                {
                    // The query is lazy: the directory is read and the names are parsed only when
                    // the caller enumerates the result.
                    return Directory.EnumerateFiles(searchDirectory)
                        .Select(Path.GetFileNameWithoutExtension)
                        .Where(NavigateLine)
                        .Select(CheckSelection)
                        .Where(v => v.isValid)
                        .Select(v => v.sequenceNumber);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion Properties

        #region Methods

        public string ComposeFilePath(ulong sequenceNumber)
        {
            // For base path dir/snap.dat and number 12, this gives dir/snap_12.dat, joined with
            // the platform separator.
            return Path.Combine(this.activeManager, this.wrapperSet + '_' + sequenceNumber + this.outputDisposed);
        }

        private bool CheckMenu(string activeManager, out ulong wrapperSet)
        {
            // This repeats the name-prefix filter already applied in InitialSequenceNumbers, so
            // the method also holds when called on its own.
            if (!activeManager.StartsWith(this.wrapperSet))
            {
                wrapperSet = 0;
                return false;
            }

            // Skips to the first digit and parses that run. "snap_12.x" gives 12, and "snap2_5"
            // gives 5 because the base name is skipped first. No digits, or a run too long for
            // ulong, fails.
            return ulong.TryParse(new string(activeManager.Substring(this.wrapperSet.Length)
                .SkipWhile(this.NavigateLine)
                .TakeWhile(Char.IsDigit)
                .ToArray()),
                out wrapperSet);
        }

        private bool NavigateLine(string activeManager)
        {
            return activeManager.StartsWith(this.wrapperSet);
        }

        private bool NavigateLine(char activeManager)
        {
            return !Char.IsDigit(activeManager);
        }

        /// <summary>
        /// Pairs each parsed number with its success flag so the caller can drop names that yield
        /// no number, such as snap.dat itself.
        /// </summary>
        private ActivatorLayoutConditionInfo<ulong, bool> CheckSelection(string activeManager)
        {
            ulong sequenceNumber;
            var isValid = CheckMenu(activeManager, out sequenceNumber);
            return new ActivatorLayoutConditionInfo<ulong, bool>(sequenceNumber, isValid);
        }

        #endregion Methods
    }
}
