/*
 * Carries one CrossfadeSettings value together with an update item and an update mode, marked for
 * both protobuf-net and data-contract serialisation. All three values are set only by the
 * three-argument constructor and are exposed read-only.
 */
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This event args class is sent by the Trim &amp; MCR crossfade editor dialogs when the user makes changes
    /// to the parameters in the dialog.
    /// </summary>
    [ProtoContract]
    [System.Runtime.Serialization.DataContract]
    public class SetCrossfadeFilterValueEventArgs : ValueEventArgs
    {
   
        /// <summary>
        /// The crossfade settings.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private CrossfadeSettings m_settings;

        [ProtoMember(2)]
        [System.Runtime.Serialization.DataMember]
        private FilterUpdateItem m_updateItem;

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(3)]
        private FilterUpdateMode m_updateMode;

        public SetCrossfadeFilterValueEventArgs(FilterUpdateItem updateItem, CrossfadeSettings settings, FilterUpdateMode updateMode)
        {
            this.m_updateItem = updateItem;
            // CrossfadeSettings is a struct, so this stores a copy, and later changes to the
            // caller's own value do not reach this message.
            this.m_settings = settings;
            this.m_updateMode = updateMode;
        }

        /// <summary>
        /// Leaves all three fields at their type defaults, so Settings then reads 0 for start,
        /// duration and switch time.
        /// </summary>
        public SetCrossfadeFilterValueEventArgs(){}

        #region Public Properties ******************************************

        public CrossfadeSettings Settings
        {
            get { return this.m_settings; }
            
        }

        public FilterUpdateItem UpdateItem
        {
            get { return this.m_updateItem; }
        }

        public FilterUpdateMode UpdateMode
        {
            get { return this.m_updateMode; }
        }

        #endregion
        #region Text representation ****************************************
        public override string ToString()
        {
            // The settings text comes from CrossfadeSettings.ToString, giving for example
            // "Settings:Start 0.5 Duration 1 Switch@ 2".
            return base.ToString() + " UpdateItem:" + this.m_updateItem + " Settings:" + this.m_settings + "UpdateMode:"+this.m_updateMode;
        }
        #endregion
    }
}
