/*
 * Reads and writes Config.xml in a program-data directory through ConfigXml. The file holds a
 * version id and a file name for each indexed memory block. The directory can also have the flash
 * files listed there converted. Every entry point first normalises the directory with
 * PrepareDirectoryPath, so the file name can be appended directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using SerialUpdate;

namespace PRIRORA.SerialUpdate
{
    public static class ProgramDataHelper
    {
        public static string HostProcessDirectoryPath
        {
            get
            {
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public const string ConfigFileName = "Config.xml";

        public static void PlaceConfigFileInDirectory(string directoryPath, Dictionary<IndexedMemoryBlockId, string> fileNamesByMemoryBlock, uint id = 1)
        {
            PrepareDirectoryPath(ref directoryPath);
            var d = ConfigXml.CreateDocument(id, fileNamesByMemoryBlock);

            // Relies on the trailing backslash that PrepareDirectoryPath guarantees.
            d.Save(directoryPath + ConfigFileName);
        }

        public static void ConvertFlashFilesInDirectory(string directoryPath)
        {
            PrepareDirectoryPath(ref directoryPath);
            // GetFilePaths returns null when the config cannot be loaded; there is then nothing
            // to convert.
            var filePaths = GetFilePaths(directoryPath);
            if (filePaths == null)
            {
                return;
            }
            var fileNamesByConfig = filePaths.Values;
            foreach (var filePath in fileNamesByConfig)
            {
                // The filter passed here accepts every entry.
                ProgFileParser.ConvertFlashFileToBinFile(filePath, s => true);
            }
        }

        public static uint GetVersionId(string directoryPath)
        {
            PrepareDirectoryPath(ref directoryPath);
            XDocument xDocument;
            try
            {
                xDocument = XDocument.Load(directoryPath + ConfigFileName);
            }
            catch (Exception)
            {
                // Any load failure yields 0, so callers see 0 for a missing or unreadable config.
                return 0;
            }
            return ConfigXml.GetVersion(xDocument);
        }

        public static Dictionary<IndexedMemoryBlockId, string> GetFilePaths(string directoryPath)
        {
            PrepareDirectoryPath(ref directoryPath);
            XDocument xDocument;
            try
            {
                xDocument = XDocument.Load(directoryPath + ConfigFileName);
            }
            catch (Exception)
            {
                // Null signals that no config could be loaded, which ConvertFlashFilesInDirectory
                // checks for.
                return null;
            }
            return ConfigXml.GetFilePaths(xDocument, directoryPath);
        }

        public static void PrepareDirectoryPath(ref string directory)
        {
            // Forward slashes become backslashes and one trailing backslash is added if missing;
            // for example "data/prog" becomes "data\prog\". An empty string makes the index -1 and
            // throws IndexOutOfRangeException.
            directory = directory.Replace('/', '\\');
            if (directory[directory.Length - 1] != '\\')
            {
                directory += '\\';
            }
        }
    }
}
