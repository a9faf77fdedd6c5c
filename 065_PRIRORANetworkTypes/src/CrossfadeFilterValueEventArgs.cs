/*
 * Carries crossfade settings, keyed by regularity, then section, then an integer key, along with
 * an optional identifier and a refresh flag. It is marked for both protobuf-net and data-contract
 * serialisation. An instance is filled by the public constructor or starts empty through the
 * parameterless one, and afterwards only UniqueId can change.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This carries data needed to configure a GUI crossfade editor dialog and update the DNA.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class CrossfadeFilterValueEventArgs : ValueEventArgs
    {
        #region Private Data ************************************************
        [ProtoMember(1)]
        [System.Runtime.Serialization.DataMember]
        private Nullable<int> m_uniqueId;

        /// <summary>
        /// Three-level lookup: regularity, then section, then an int key, ending at a single
        /// CrossfadeSettings value.
        /// </summary>
        [ProtoMember(2)]
        [System.Runtime.Serialization.DataMember]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> m_settings;

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(3)]
        private bool m_refreshDataTable;

        #endregion
        #region Construct ****************************************************

        CrossfadeFilterValueEventArgs()
        { 
            // Gives Settings an empty, non-null dictionary when an instance is made without
            // arguments.
            m_settings = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>>(); 
        }

        public CrossfadeFilterValueEventArgs(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> settings, Nullable<int> uniqueId = null, bool refreshDataTable = false)
        {
            // The caller's dictionary is kept by reference, not copied, so later edits to it, or
            // through Settings, appear in this message. A null argument is stored as null.
            m_settings = settings;
            m_uniqueId = uniqueId;
            m_refreshDataTable = refreshDataTable;
        }

        #endregion
        #region Public Properties *******************************************

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Settings
        {
            get { return m_settings; }
        }
        
        public Nullable<int> UniqueId
        {
            get
            {
                return m_uniqueId;
            }

            set
            {
                m_uniqueId = value;
            }
        }

        public bool RefreshDataTable
        {
            get 
            {
                return m_refreshDataTable;
            }
        }
        #endregion
    }
}
