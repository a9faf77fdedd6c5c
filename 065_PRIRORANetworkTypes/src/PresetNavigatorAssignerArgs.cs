/*
 * Adds free-text preset notes to the file navigator arguments; the backing field carries
 * [DataMember], so the notes are serialized with the rest of the contract.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// FileNavigatorAssignerArgs with Preset Notes
    /// </summary>
    [DataContract]
    public class PresetNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
        public PresetNavigatorAssignerArgs()
        {
        }

        public String PresetNotes
        {
            get { return m_presetNotes; }
            set { m_presetNotes = value; }
        }

        [DataMember] private string m_presetNotes;
    }
}
