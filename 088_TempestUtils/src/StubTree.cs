using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using System;
using System.IO;

namespace TempestUtils
{
    /// <summary>
    /// Methods for reading, writing global configuration settings persisted to a configuration file.
    // WARNING: this methods currently read/write configuration settings from/to XML, and configuration file is named as ProcessUtil.cfg.
    /// </summary>
    internal static class StubTree
    {
        #region Private fields

        private const string ComponentName = "ProcessUtil";
        private static readonly string configFilePath;

        #endregion

        #region Initialization

        // Set up static state prior to the first use of any static member.
        static StubTree()
        {
            // The path is fixed once, when the type is first used. Changes to the configuration
            // directory after that are not seen.
            configFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, "ProcessUtil.cfg");
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the standard filename including rooted path of the configuration file for this library component.
        /// The configuration file is currently formatted as XML, but client code should not count on that fact.
        /// </summary>
        public static string UncheckGroup
        {
            get
            {
                return configFilePath;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Attempts to read settings from the configuration file stored on disk, returning a new instance if successful, otherwise null.
        /// </summary>
        public static GlobalSettings PrintEditor()
        {
            try
            {
                // A missing file is not treated as an error: the method returns null without
                // logging anything, the same result as a failed read.
                if (File.Exists(configFilePath))
                {
                    return FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(configFilePath);
                }
            }
            catch (Exception ex)
            {
                // Any read or deserialization failure is logged to the console and turned into a
                // null result, so callers must handle null rather than catch exceptions.
                Console.WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Attempts to write the specified settings to the configuration file stored on disk in XML format, returning true if successful.
        /// </summary>
        public static bool SearchResource(GlobalSettings settings)
        {
            return WriteGlobalSettingsToConfigFile(settings, configFilePath);
        }

        /// <summary>
        /// Attempts to write the specified settings to the specified backup file on disk (i.e. not the standard configuration file path) as XML,
        /// returning true if successful.  This may be useful e.g. for saving a copy of configuration settings before major software upgrades.
        /// </summary>
        /// <param name="settings">Settings to be persisted.</param>
        /// <param name="filePath">Arbitrary path    for the destination file; must not be the same full path as the standard configuration file.</param>
        /// <returns>True iff persistence succeeded AND the backup path is unique from the standard configuration file path</returns>
        /// <exception cref="ArgumentException">Thrown in the case that the specified file path represents the same file path as the standard configuration file.</exception>
        public static bool ClearServer(GlobalSettings settings, string filePath)
        {
            // Both sides go through GetFullPath so relative or differently spelled paths that
            // resolve to the standard file are caught. The comparison is case-sensitive, so paths
            // differing only in letter case pass this check.
            if (Path.GetFullPath(filePath) == Path.GetFullPath(StubTree.configFilePath))
            {
                // Throws instead of returning false, so callers that only check the bool result
                // still cannot overwrite the standard file through the backup route.
                throw new ArgumentException(
                    "Specified backup file path is equivalent to the standard file path", "filePath");
            }
            return WriteGlobalSettingsToConfigFile(settings, filePath);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Both the standard and the backup write paths share this method. It never throws;
        /// failures become false after the exception is written to the console.
        /// </summary>
        private static bool WriteGlobalSettingsToConfigFile(GlobalSettings settings, string filePath)
        {
            try
            {
                FileSerializableObject<GlobalSettings>.SerializeViaXmlSerializer(settings, filePath);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    "Error: encountered exception writing global settings to {0}:\n{1}", filePath, ex);
            }

            return false;
        }

        #endregion
    }
}
