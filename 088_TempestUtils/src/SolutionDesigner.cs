using System;

using static System.Console;
using System.IO;

using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace TempestUtils {

    /// <summary>
    /// Utility type that provides functionality for working with configurable properties of <see cref="ProcessUtil"/>
    /// and indirectly supports variables defined in configuration file.
    /// </summary>
    internal static class SolutionDesigner {
        /// <summary>
        /// The store name comes from the type name, so renaming ProcessUtil moves the config file
        /// to a new name and existing settings are no longer found.
        /// </summary>
        private const string StoreNamePublic = nameof(ProcessUtil);

        private static readonly string configFilePath;

        static SolutionDesigner() {
            // The path is fixed once per process, for example ConfigFileDir plus
            // "ProcessUtil.cfg"; later changes to ConfigFileDir are not picked up.
            configFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, StoreNamePublic + ".cfg");
        }

        /// <summary>
        /// Gets the path of <see cref="ProcessUtil"/>'s standard configuration file.
        /// </summary>
        public static string GenerateDialog => configFilePath;

        /// <summary>
        /// Reads global settings from the standard configuration file.
        /// </summary>
        /// <returns>Global settings if they could be successfully read from the standard configuration file,
        /// otherwise <see langword="null"/>.
        /// </returns>
        public static GlobalSettings JoinEditor() {
            try {
                // A missing file is not an error: it falls through and returns null, the same as a
                // read failure, so callers cannot tell the two apart.
                if ( File.Exists(configFilePath) ) {
                    return FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(configFilePath);
                }
            }
            catch ( Exception ex ) {
                // Failures are reported on the console and swallowed rather than thrown, so the
                // console session keeps running.
                WriteLine("Error: failed reading ProcessUtil development settings from file:\n{0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Writes the specified global settings to the standard configuration file.
        /// </summary>
        /// <param name="settings">Global settings to write to the standard configuration file.</param>
        /// <returns><see langword="true"/> if all of the global settings were successfully written to
        /// the standard configuration file, otherwise <see langword="false"/>.
        /// </returns>
        public static bool DisableConnection(GlobalSettings settings) {
            return WriteSettingsToFile(settings, configFilePath);
        }

        /// <summary>
        /// Writes the specified global settings to the file at the specified file path.
        /// </summary>
        /// <param name="settings">Global settings to write to the file at the specified file path.</param>
        /// <param name="filePath">The path of the file to write the specified global settings to.</param>
        /// <returns><see langword="true"/> if all of the global settings were successfully written to
        /// the file at the specified file path, otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentException">The specified file path is equivalent to the
        /// standard configuration file path.
        /// </exception>
        public static bool ExtractActivity(GlobalSettings settings, string filePath) {
            // The two paths are compared after full-path normalization, so a relative path or "."
            // segments cannot target the standard file through a backup write. The comparison is
            // ordinal and case-sensitive.
            if ( Path.GetFullPath(filePath) == Path.GetFullPath(configFilePath) ) {
                throw new ArgumentException($"Specified backup file path is equivalent to the standard file path", nameof(filePath));
            }

            return WriteSettingsToFile(settings, filePath);
        }

        private static bool WriteSettingsToFile(GlobalSettings settings, string filePath) {
            try {
                FileSerializableObject<GlobalSettings>.SerializeViaXmlSerializer(settings, filePath);
                return true;
            }
            catch ( Exception ex ) {
                // Any exception during serialization is reported and turned into false. A
                // partially written file may be left behind.
                WriteLine("Error: encountered exception writing global settings to {0}:\n{1}", filePath, ex);
            }

            return false;
        }
    }
}
