using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// This class holds the current parameters of the sorters for serialization into the user settings file
    /// </summary>
    [DataContract]
    public sealed class BaseSorterUserSettings : FileSerializableObject<BaseSorterUserSettings>
    {
        /// <summary>
        /// Default values ofits properties
        /// </summary>
        public const int DefaultSortParam = 1;
        /// <summary>
        /// Used as defaults for missing entries; the dictionaries start empty.
        /// </summary>
        public const int DefaultSortOrder = 1;

        #region Private Variables
        /// <summary>
        /// IsRequired makes deserialization fail when the member is absent; the manager catches
        /// that and returns default.
        /// </summary>
        [DataMember(IsRequired = true)]
        private Dictionary<string, int> m_sortParametersCfg;
        [DataMember(IsRequired = true)]
        private Dictionary<string, int> m_sortOrdersCfg;
        #endregion

        #region CTOR
        /// <summary>
        /// CTOR that initializes its parameters
        /// </summary>
        public BaseSorterUserSettings()
        {
            // DataContractSerializer does not run this constructor when reading a file, so members
            // absent from the file stay null.
            SortParametersCfg = new Dictionary<string, int>();
            SortOrdersCfg = new Dictionary<string, int>();
        }

        #endregion

        public Dictionary<string, int> SortParametersCfg { get { return m_sortParametersCfg; } set { m_sortParametersCfg = value; } }

        public Dictionary<string, int> SortOrdersCfg { get { return m_sortOrdersCfg; } set { m_sortOrdersCfg = value; } }
    }
}
