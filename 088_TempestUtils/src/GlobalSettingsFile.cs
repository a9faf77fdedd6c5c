using System;
using System.IO;

using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace TempestUtils
{
    /// <summary>
    /// Holds the fixed location of the settings file and reports read and write failures on the
    /// console instead of letting exceptions escape, except for the backup-path check.
    /// </summary>
    internal static class GlobalSettingsFile
    {
        /// <summary>
        /// Base name of the configuration file.
        /// </summary>
        private const string ConfigFileBaseName = "ProcessUtil";
        
        /// <summary>
        /// Built-in path to the task manager's optional configuration file.
        /// </summary>
        private static readonly string configFilePath;
        
        /// <summary>
        /// Type initializer for built-in configuration constants.
        /// </summary>
        static GlobalSettingsFile()
        {
            // The path is fixed once per process, so a later change to the configuration folder is
            // not picked up.
            configFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, ConfigFileBaseName + ".cfg");
        }
        
        /// <summary>
        /// The default configuration file path for ProcessUtil settings.
        /// </summary>
        public static string ConfigFilePath => configFilePath;

        /// <summary>
        /// Load global settings from file.
        /// </summary>
        /// <returns>loaded settings or <b>null</b> on error</returns>
        public static GlobalSettings ReadGlobalSettings()
        {
            try
            {
                // A missing file is not an error: it yields null like a failed read, so callers
                // cannot tell the two apart.
                if (File.Exists(configFilePath))
                    return FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(configFilePath, null);
            }
            catch (Exception e)
            {
                // Any exception, including malformed XML, is swallowed here and the method falls
                // through to return null.
                Console.WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", e);
            }
            return null;
        }

        /// <summary>
        /// Write a global settings object to the configuration file at its standard location.
        /// </summary>
        /// <param name="settings">global settings object to persist</param>
        /// <returns><b>true</b> on success, <b>false</b> on failure</returns>
        public static bool WriteGlobalSettings(GlobalSettings settings)
        {
            return Serialize(settings, configFilePath);
        }

        /// <summary>
        /// Write a global settings object to a futher specified configuration file.
        /// </summary>
        /// <param name="settings">global settings object to persist</param>
        /// <param name="filePath">file path where to serialize the representation of the settings object</param>
        /// <returns><b>true</b> on success, <b>false</b> on failure</returns>
        public static bool WriteGlobalSettingsToFile(GlobalSettings settings, string filePath)
        {
            // Both paths are made absolute so relative or differently dotted forms of the standard
            // file are still caught; the comparison is case-sensitive. This throws rather than
            // returning false, unlike the serialization failures below.
            if (Path.GetFullPath(filePath) == Path.GetFullPath(configFilePath))
            {
                // Forbid accidental writes to the standard configuration file
                throw new ArgumentException("Specified backup file path is equivalent to the standard file path", nameof(filePath));
            }
            return Serialize(settings, filePath);
        }

        /// <summary>
        /// Serialize global settings.
        /// </summary>
        /// <param name="settings">global settings object to serialize</param>
        /// <param name="filePath">file path where to write the serialized object</param>
        /// <returns><b>true</b> on success, <b>false</b> on failure to serialize</returns>
        private static bool Serialize(GlobalSettings settings, string filePath)
        {
            try
            {
                // The return value only says whether an exception was thrown; the file may already
                // be partly written when one is.
                FileSerializableObject<GlobalSettings>.SerializeViaXmlSerializer(settings, filePath, null);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: encountered exception writing global settings to {0}:\n{1}",
                    filePath, e);
            }
            return false;
        }
    }
}
