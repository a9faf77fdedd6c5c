/*
 * Carries a short name and its edit status, both fixed at construction; both readonly fields are
 * [DataMember], so deserialization still restores them.
 */
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Arugment for the ShortNameEditor Assigner
    /// </summary>
    [DataContract]
    public class ShortNameSetValueEventArgs : ValueEventArgs
    {
        [DataMember] private readonly NameEditStatus m_shortNameEditStatus;
        [DataMember] private readonly string m_shortName = "";

        public ShortNameSetValueEventArgs(string name, NameEditStatus status)
        {
            m_shortNameEditStatus = status;
            m_shortName = name;
        }

        public NameEditStatus ShortNameEditStatus
        {
            get { return m_shortNameEditStatus; }
        }

        public string ShortName
        {
            get { return m_shortName; }
        }
    }
}
