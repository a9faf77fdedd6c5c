using System;
using PRIRORA.Severity;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// UserSetting Utility class to allow easy access Sorting UserSetting (SortParameter and Sortorder)
    /// </summary>
    public sealed class FileBrowserSettingsUtils : BaseSorterUtils
    {
        #region Private Members
        private static readonly SeverityTraceSource m_traceSource = new SeverityTraceSource("FileBrowserSettingsUtils");

        /// <summary>
        /// The local populated FileBrowserUserSettings will be accessible here after all methods are called
        /// This should always hold an updated version among UserSettingsFile
        /// </summary>
        private readonly FileBrowserUserSettings m_fileBrowserUserSettings;

        /// <summary>
        /// Private instance of a static class FileBrowserSettingsUtils
        /// </summary>
        private static readonly FileBrowserSettingsUtils m_instance = new FileBrowserSettingsUtils();

        /// <summary>
        /// Instance of a FileBrowserUserSettingsFileManager
        /// </summary>
        private readonly FileBrowserUserSettingsFileManager m_fileBrowserUserSettingsFileManager = FileBrowserUserSettingsFileManager.Instance;
        #endregion

        /// <summary>
        /// Private CTOR of class FileBrowserSettingsUtils
        /// </summary>
        private FileBrowserSettingsUtils()
        {
            // ReadFromConfigFile already catches its own exceptions; this guards anything it lets
            // through.
            try
            {
                m_fileBrowserUserSettings = m_fileBrowserUserSettingsFileManager.ReadFromConfigFile();
            }
            catch (Exception ex)
            {
                m_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "FileBrowserSettingsUtils: Failed to read from config file with {0}", ex);
            }

            // Covers both a missing or unreadable file and a file without the sorter section, so
            // BaseSorterUserSettings is never null after construction.
            if (m_fileBrowserUserSettings == null)
            {
                m_fileBrowserUserSettings = new FileBrowserUserSettings { BaseSorterUserSettings = new BaseSorterUserSettings() };
            }
            else
            {
                if (m_fileBrowserUserSettings.BaseSorterUserSettings == null)
                {
                    m_fileBrowserUserSettings.BaseSorterUserSettings = new BaseSorterUserSettings();
                }
            }

            // Shares the same object, so SetSortingUserProperty changes what
            // WriteSortingUserSettingsToConfigurationFile writes.
            BaseSorterUserSettings = m_fileBrowserUserSettings.BaseSorterUserSettings;
        }

        /// <summary>
        /// Publicly available method to retrieve static Instance of a FileBrowserSettingsUtils
        /// </summary>
        public static FileBrowserSettingsUtils Instance
		{
			get {return m_instance;}
		}

        /// <summary>
        /// Serves to write FileBrowserUserSettings to File
        /// </summary>
        /// <param name="newUserSettings"></param>
        /// <returns></returns>
        public bool WriteSortingUserSettingsToConfigurationFile(FileBrowserUserSettings newUserSettings = null)
        {
            // Write the configuration to the file
            FileBrowserUserSettings settingsToWrite = newUserSettings ?? m_fileBrowserUserSettings;
            // When a new settings object is passed, it is written but the cached copy is not
            // replaced.
            return m_fileBrowserUserSettingsFileManager.WriteToConfigFile(settingsToWrite);
        }
    }
}
