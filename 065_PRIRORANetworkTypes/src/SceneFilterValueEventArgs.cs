/*
 * Carries scene store and recall filters, each a three-level table from regularity to AutoSection
 * to integer to flag. It also holds a list of hidden sections and a refresh flag, all serialised
 * under tags 1 to 4. ToString summarises sizes instead of listing contents.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text;
    using ProtoBuf;

    [ProtoContract]
    [DataContract]
    public class SceneFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> m_store;

        [DataMember]
        [ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> m_recall;

        [DataMember]
        [ProtoMember(3)]
        private List<AutoSection> m_hiddenSections;

        [DataMember]
        [ProtoMember(4)]
        private bool m_refreshDataTable;

        // Serialisation constructor.
        private SceneFilterValueEventArgs()
        {
            // Only the two tables are created here; the hidden-section list stays null and the
            // flag stays false when this constructor runs.
            m_store = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>>();
            m_recall = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>>();
        }

        /// <summary>
        /// All arguments are kept by reference, and null is accepted for any of them.
        /// </summary>
        public SceneFilterValueEventArgs(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> store,
                                         Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> recall,
                                         List<AutoSection> hiddenSections,
                                         bool refreshDataTable)
        {
            m_store = store;
            m_recall = recall;
            m_hiddenSections = hiddenSections;
            m_refreshDataTable = refreshDataTable;
        }

        /// <summary>
        /// The accessors return the stored objects themselves, so edits made through them change
        /// this instance.
        /// </summary>
        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Store => m_store;

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Recall => m_recall;

        public List<AutoSection> HiddenSections => m_hiddenSections;

        public bool RefreshDataTable => m_refreshDataTable;

        public override string ToString()
        {
            var dump = new StringBuilder(base.ToString());

            // Counts cover top-level regularity keys only. For example, a store with two
            // regularities reports 2 regardless of its nested entries.
            if (m_store != null)
                dump.Append(" Store dict count ").Append(m_store.Count);
            else
                dump.Append(" Store dict NULL!");

            if (m_recall != null)
                dump.Append(" Recall dict count ").Append(m_recall.Count);
            else
                dump.Append(" Recall dict NULL!");

            // Each null member is reported rather than dereferenced.
            if (m_hiddenSections != null)
                dump.Append(" Hidden sections ").Append(m_hiddenSections.Count);
            else
                dump.Append(" Hidden sections NULL.");

            dump.Append(" Refresh Data Table - ").Append(m_refreshDataTable);

            return dump.ToString();
        }
    }
}
