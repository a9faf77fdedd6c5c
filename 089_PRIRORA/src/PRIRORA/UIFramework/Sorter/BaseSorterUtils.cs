using System.Collections.Generic;

namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// All properties that we can retrieve from UserSettings - SortParameter and SortOrder
    /// </summary>
    public enum SortingUserSettingProperty
    {
        SortParameterCfg,
        SortOrderCfg,

        /// <summary>
        /// Kept last so code can treat values from this one onward as out of range.
        /// </summary>
        UnknownSortingUserSettingProperty        // placeholder, should stay last
    }

    /// <summary>
    /// Base class for all "user settings utils" classes
    /// </summary>
    public abstract class BaseSorterUtils
    {
        /// <summary>
        /// Each derived class must implement it's own BaseSorterUserSettings that must be based on it's specific configuration
        /// </summary>
        private BaseSorterUserSettings m_baseSorterUserSettings;

        protected BaseSorterUtils()
        {
        }

        /// <summary>
        /// Allows to retrieve derived class's BaseSorterUserSettings
        /// </summary>
        protected BaseSorterUserSettings BaseSorterUserSettings { get { return m_baseSorterUserSettings; } set { m_baseSorterUserSettings = value; } }

        /// <summary>
        /// Retrieves SortParametersCfg that we obtained from UserSettings
        /// </summary>
        public Dictionary<string, int> SortParametersCfg => this.BaseSorterUserSettings.SortParametersCfg;

        /// <summary>
        /// Retrieves SortOrdersCfg that we obtained from UserSettings
        /// </summary>
        public Dictionary<string, int> SortOrdersCfg => this.BaseSorterUserSettings.SortOrdersCfg;

        /// <summary>
        /// Allows to set any property that we obtained from User Settings File
        /// </summary>
        /// <param name="property"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetSortingUserProperty(SortingUserSettingProperty property, string key, int value)
        {
            // UnknownSortingUserSettingProperty, or any other value, is ignored. An existing key
            // is overwritten. BaseSorterUserSettings must be set first, or the write throws.
            switch (property)
            {
                case SortingUserSettingProperty.SortParameterCfg:
                    this.BaseSorterUserSettings.SortParametersCfg[key] = value;
                    break;
                case SortingUserSettingProperty.SortOrderCfg:
                    this.BaseSorterUserSettings.SortOrdersCfg[key] = value;
                    break;
            }
        }
    }
}
