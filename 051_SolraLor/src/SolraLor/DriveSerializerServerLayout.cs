/*
 * Maps one base path to numbered sibling files and lists the sequence numbers already on disk. The
 * constructor splits the path into directory, base name and extension. QuoteReference rebuilds a
 * file name as base, underscore, number and extension in that directory. DisconnectAspect scans
 * the directory for names that start with the base name and yields the first digit run after it.
 * For example, the path "data/state.bin" with number 3 gives "data/state_3.bin", and scanning then
 * yields 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolraLor
{
    using Utils;
    using INT = System.UInt64;
    using INTPAIR = LineTableServerLayout<ulong,bool>;

    sealed class DriveSerializerServerLayout : DatabaseOptionsServerLayout
    {
        readonly string        directory;
        readonly string        baseName;
        readonly string        extension;

        public DriveSerializerServerLayout( string path)
            : base()
        {
            // Path.GetDirectoryName gives "" for a bare file name such as "state.bin";
            // DisconnectAspect maps that to ".".
            directory    = Path.GetDirectoryName(path);
            baseName     = Path.GetFileNameWithoutExtension(path);
            extension    = Path.GetExtension(path);
        }

        public IEnumerable<INT> DisconnectAspect
        {
            get
            {
                string searchDirectory = directory == "" ? "." : directory;
                // A missing directory yields an empty sequence instead of throwing.
                if( !Directory.Exists(searchDirectory))
                {
                    return Enumerable.Empty<INT>();
                }

                try
                {
                    // Only the name without extension is tested, so files with any extension
                    // count. The LINQ chain is lazy, so the filtering runs while the caller
                    // iterates, after this getter has returned.
                    return Directory.EnumerateFiles(searchDirectory)
                                    .Select(Path.GetFileNameWithoutExtension)
                                    .Where( HasBaseName)
                                    .Select( ParseFileName)
                                    .Where( IsValid)
                                    .Select( GetSequenceNumber);
                }
                catch( Exception)
                {
                    throw;
                }
            }
        }
        public string QuoteReference(INT sequenceNumber)
        {
            // Sequence 12 with base "state" and extension ".bin" gives "state_12.bin" under the
            // stored directory.
            return Path.Combine(directory, baseName + "_" + sequenceNumber + extension);
        }
        private bool TryParseSequenceNumber( string fileName, ref INT sequenceNumber)
        {
            if(!fileName.StartsWith(baseName))
            {
                return false;
            }

            // Takes the first run of digits after the base name. For "state_12" this is 12; digits
            // inside the base name are not read.
            char[] digits = fileName.Substring(baseName.Length).SkipWhile(x => !Char.IsDigit(x))
                                              .TakeWhile(Char.IsDigit)
                                              .ToArray();

            // If no digits follow the base name, as in "state", or the run exceeds
            // UInt64.MaxValue, TryParse fails and the file is filtered out.
            return INT.TryParse( new string(digits), out sequenceNumber);
        }

        private bool HasBaseName(string fileName)
        {
            return fileName.StartsWith(baseName);
        }

        /// <summary>
        /// Packs the number with a validity flag; the number stays 0 when parsing fails, and
        /// IsValid later drops those pairs.
        /// </summary>
        private INTPAIR ParseFileName(string fileName)
        {
            INT sequenceNumber    = 0;
            bool valid              = TryParseSequenceNumber( fileName, ref sequenceNumber);
            return new INTPAIR( sequenceNumber, valid);
        }

        private static bool IsValid( INTPAIR pair)
        {
            return pair.isValid;
        }
        private static INT GetSequenceNumber( INTPAIR pair)
        {
            return pair.sequenceNumber;
        }
    }
}
