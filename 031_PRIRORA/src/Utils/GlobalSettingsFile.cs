/*
 * Loads and saves GlobalSettings at a fixed .cfg path under SystemFilePaths.ConfigFileDir, or to a
 * separate backup path. It uses the FileSerializableObject XML helpers. Failures are printed to
 * the console and reported as null or false instead of being thrown.
 */
using System;
using System.IO;
using PRIRORA.UtilsLib;


namespace Utils
{
    internal static class GlobalSettingsFile
    {
        //----------
        // fields

        private const string ConfigFileDefaultName = "ProcessUtil";
        private static readonly string configFile;

        //----------

        static GlobalSettingsFile()
        {
            // The static constructor runs once before first use, so the path is fixed for the
            // process lifetime.
            configFile = Path.Combine(SystemFilePaths.ConfigFileDir, ConfigFileDefaultName + ".cfg");
        }

        //----------

        public static string ConfigFile => configFile;

        //----------

        public static GlobalSettings LoadGlobalSettings()
        {
            try
            {
                if (File.Exists(configFile))
                {
                    // A missing file or a read error both give null, so callers must handle null.
                    return FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(configFile);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", e);
            }

            return null;
        }

        public static bool SaveGlobalSettings(GlobalSettings globalSettings)
        {
            return WriteGlobalSettings(globalSettings, configFile);
        }

        public static bool SaveGlobalSettings(GlobalSettings globalSettings, string filePath)
        {
            // GetFullPath resolves both paths, so a relative path pointing at the standard file is
            // also rejected. The backup overload can therefore never overwrite the main settings.
            if (Path.GetFullPath(filePath) == Path.GetFullPath(configFile))
            {
                throw new ArgumentException("Specified backup file path is equivalent to the standard file path", "filePath");
            }

            return WriteGlobalSettings(globalSettings, filePath);
        }

        private static bool WriteGlobalSettings(GlobalSettings globalSettings, string filePath)
        {
            try
            {
                FileSerializableObject<GlobalSettings>.SerializeViaXmlSerializer(globalSettings, filePath);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: encountered exception writing global settings to {0}:\n{1}", filePath, e);
            }

            return false;
        }
    }
}
