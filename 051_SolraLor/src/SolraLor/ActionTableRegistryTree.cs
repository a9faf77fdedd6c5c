/*
 * Maps one base file path to a family of numbered sibling files, such as app_3.txt beside app.txt,
 * and lists the numbers of those that exist. The constructor splits the path once into directory,
 * base name and extension. QuoteOptions rebuilds a path from a number. LoadControl scans the
 * directory, keeps the names that start with the base name and parses the first run of digits that
 * follows it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;


namespace SolraLor
{
    using static System.IO.Path;


    sealed class ActionTableRegistryTree
        : Utils.FunctionTypeStubLoader
    {
        readonly string directory;
        readonly string baseName;
        readonly string extension;


        public ActionTableRegistryTree(string path)
        {
            directory = GetDirectoryName(path);
            baseName = GetFileNameWithoutExtension(path);
            extension = GetExtension(path);
        }

        public IEnumerable<ulong> LoadControl
        {
            get
            {
                // An empty directory, as for a bare "app.txt", is searched as the current
                // directory. QuoteOptions still combines the empty string, giving the relative
                // "app_3.txt".
                string searchDirectory = directory == "" ? "." : directory;
                if (!Directory.Exists(searchDirectory))
                    return Enumerable.Empty<ulong>();

                try
                {
                    // The query is lazy, so files are listed and parsed only as the caller
                    // enumerates. Extensions are stripped before matching, so a file matches
                    // whatever its extension is.
                    return Directory.EnumerateFiles(searchDirectory)
                        .Select(GetFileNameWithoutExtension)
                        .Where(HasBaseName)
                        .Select(ParseFileName)
                        .Where(IsValid)
                        .Select(GetSequenceNumber);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        public string QuoteOptions(ulong sequenceNumber)
        {
            return Combine(directory, baseName + "_" + sequenceNumber + extension);
        }

        bool TryParseSequenceNumber(string fileName, out ulong sequenceNumber)
        {
            if (!fileName.StartsWith(baseName))
            {
                sequenceNumber = default;
                return false;
            }

            // Example with baseName "app": "app_12x4" gives suffix "_12x4", digits "12" and number
            // 12. "apple" gives "le", which has no digits, so TryParse of the empty string fails
            // and the file is dropped.
            var suffix = fileName.Substring(Math.Min(baseName.Length, fileName.Length));

            var idString = suffix.SkipWhile(IsNotDigit).TakeWhile(char.IsDigit).ToArray();

            return ulong.TryParse(new string(idString), out sequenceNumber);
        }

        bool HasBaseName(string fileName) => fileName.StartsWith(baseName);

        FunctionStackRegistryTree<ulong, bool> ParseFileName(string fileName)
        {
            ulong id;
            bool success = TryParseSequenceNumber(fileName, out id);
            return new FunctionStackRegistryTree<ulong, bool>(id, success);
        }

        static bool IsValid(FunctionStackRegistryTree<ulong, bool> entry) => entry.isValid;

        static ulong GetSequenceNumber(FunctionStackRegistryTree<ulong, bool> entry) => entry.sequenceNumber;


        static bool IsNotDigit(char character) => !char.IsDigit(character);
    }
}
