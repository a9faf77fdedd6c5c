using System;
using System.IO;
using PRIRORA.Severity;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// Serves to manage reading/writing UserSettings (that can contain SortingUserSettings as well)
    /// for various applications
    /// </summary>
    public abstract class UserSettingsFileManager<T>
    {
        private static readonly SeverityTraceSource m_traceSource = new SeverityTraceSource("UserSettingsFileManager");

        /// <summary>
        /// Holds the folder and file name where the settings for the configuration tool are saved.
        /// </summary>
        private readonly string m_configFilePath;

        protected UserSettingsFileManager()
        {
            // One file per executable name, so each tool keeps its own settings in the per-user
            // hidden data folder.
            string userSettingsFilename = ProcessUtil.ExecutableName + "UserSettings.cfg";

            m_configFilePath = Path.Combine(SystemFilePaths.ProductUserDataDir, userSettingsFilename);
        }

        public string ConfigFilePath
        {
            get { return m_configFilePath; }
        }

        /// <summary>
        /// Serves to retrieve Config File and read/deserialize it into a Type Object
        /// </summary>
        /// <returns></returns>
        public T ReadFromConfigFile()
        {
            try
            {
                // A missing file is not an error and gives default(T), which is null for reference
                // types.
                if (File.Exists(m_configFilePath))
                {
                    return FileSerializableObject<T>.DeserializeViaDataContractSerializer(m_configFilePath);
                }
            }
            catch (Exception e)
            {
                // A file that cannot be read is logged and treated like a missing one, so the
                // caller starts from defaults.
                m_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    "UserSettingsFileManager: failed reading user settings from file:\n{0}", e);
                Console.WriteLine();
            }

            // Callers must handle default(T), for example by creating fresh settings.
            return default(T);
        }

        /// <summary>
        /// Serves to Write the given settings into Config File
        /// </summary>
        /// <param name="settingsToWrite">Object to write</param>
        /// <returns></returns>
        public bool WriteToConfigFile(T settingsToWrite)
        {
            return WriteToConfigFile(settingsToWrite, m_configFilePath);
        }

        #region private methods
        /// <summary>
        /// Writes the user settings to a file path.
        /// </summary>
        /// <param name="userSettings">The user settings to write</param>
        /// <param name="filePath">The folder and file path of where to write the configuration for the mixer</param>
        private bool WriteToConfigFile(T userSettings, string filePath)
        {
            try
            {
                // Failures are logged and reported as false rather than thrown.
                FileSerializableObject<T>.SerializeViaDataContractSerializer(userSettings, filePath);
                return true;
            }
            catch (Exception e)
            {
                m_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error: encountered exception writing user settings to {0}:\n{1}", filePath, e);
            }

            return false;
        }
        #endregion
    }

}
