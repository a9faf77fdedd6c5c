/*
 * Bundles a SceneFilterValueEventArgs with two tables for serialisation as one value. Each table
 * is keyed by regularity and then by an integer, one holding enabled flags and the other
 * ProtectFilterMode values.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [ProtoContract]
    [DataContract]
    public class ProtectFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private SceneFilterValueEventArgs m_sceneFilterValueEventArgs;

        [DataMember]
        [ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<int, bool>> m_protectEnabledStates;

        [DataMember]
        [ProtoMember(3)]
        private Dictionary<AssignerRegularity, Dictionary<int, ProtectFilterMode>> m_protectFilterModes;

        /// <summary>
        /// Keeps the passed objects by reference, so the caller and this instance share the same
        /// dictionaries.
        /// </summary>
        public ProtectFilterValueEventArgs(SceneFilterValueEventArgs sceneFilterValueEventArgs,
                                           Dictionary<AssignerRegularity, Dictionary<int, bool>> protectEnabledStates,
                                           Dictionary<AssignerRegularity, Dictionary<int, ProtectFilterMode>> protectFilterModes)
        {
            m_sceneFilterValueEventArgs = sceneFilterValueEventArgs;
            m_protectEnabledStates = protectEnabledStates;
            m_protectFilterModes = protectFilterModes;
        }

        //// Serialisation constructor.
        private ProtectFilterValueEventArgs()
        {
            // When this constructor runs, both tables start empty and the scene filter stays null.
            m_protectEnabledStates = new Dictionary<AssignerRegularity, Dictionary<int, bool>>();
            m_protectFilterModes = new Dictionary<AssignerRegularity, Dictionary<int, ProtectFilterMode>>();
        }

        public SceneFilterValueEventArgs SceneFilterValueEventArgs => m_sceneFilterValueEventArgs;

        /// <summary>
        /// Returns the live dictionary, so changes made through it alter this instance.
        /// </summary>
        public Dictionary<AssignerRegularity, Dictionary<int, bool>> ProtectEnabledStates => m_protectEnabledStates;

        public Dictionary<AssignerRegularity, Dictionary<int, ProtectFilterMode>> ProtectFilterModes => m_protectFilterModes;
    }
}
