using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// This class holds any FileBrowser-wide user settings...internal, namespaced-wide UserSetting
    /// </summary>
    [DataContract]
    public sealed class FileBrowserUserSettings : FileSerializableObject<FileBrowserUserSettings>
    {
        #region Private Variables
        /// <summary>
        /// Required: a file without this member fails to read and is replaced by defaults.
        /// </summary>
        [DataMember(IsRequired = true)]
        private BaseSorterUserSettings m_fileBrowserSorterUtils;
        #endregion

        #region CTOR
        /// <summary>
        /// CTOR of a FileBrowser UserSettings class.
        /// </summary>
        public FileBrowserUserSettings()
        {
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// This is how we get access to BaseSorterUserSettings, internal FileBrowser settings
        /// </summary>
        public BaseSorterUserSettings BaseSorterUserSettings { get { return m_fileBrowserSorterUtils; } set { m_fileBrowserSorterUtils = value; } }
        #endregion
    }
}
