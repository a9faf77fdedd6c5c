namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// Serves to Create/Read the FileBrowserUserSetting instance of FileBrowserUserSetting
    /// proliferate it among other FileBrowser Classes
    /// </summary>
    public sealed class FileBrowserUserSettingsFileManager : UserSettingsFileManager<FileBrowserUserSettings>
    {
        #region Private Members
        /// <summary>
        /// Private way to access static instance
        /// </summary>
        private static readonly FileBrowserUserSettingsFileManager m_instance = new FileBrowserUserSettingsFileManager();
        #endregion

        /// <summary>
        /// Here we restrict CTOR to be private, since we contain/act as a singleton
        /// </summary>
        private FileBrowserUserSettingsFileManager()
        {
        }
        

        #region Public Properties

        /// <summary>
        /// Public way to retrieve static instance
        /// </summary>
        public static FileBrowserUserSettingsFileManager Instance
        {
            // Created eagerly by the static initializer; FileBrowserSettingsUtils reads this at
            // its own type initialization.
            get { return m_instance; }
        }
        #endregion
    }
}
