using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Identifies an assigner control by name, regularity, regular and index. Two ids are equal
    /// only if their exact type and all four parts match; <see cref="HashU64"/> is the 64-bit key
    /// the assigner files controls under.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class ControlId : IEquatable<ControlId>
    {
        [ProtoMember(1)]
        [DataMember]
        private string m_name;

        [ProtoMember(2)]
        [DataMember]
        private AssignerRegularity m_regularity;

        [ProtoMember(3)]
        [DataMember]
        private int m_regular;

        [ProtoMember(4)]
        [DataMember]
        private int m_index;

        // Serialisation constructor.
        protected ControlId()
        {
            m_name = string.Empty;
        }

        public ControlId(string name, AssignerRegularity regularity, int regular, int index)
        {
            m_name = name ?? string.Empty;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
        }

        public ControlId(ControlId id)
            : this(id.Name, id.Regularity, id.Regular, id.Index)
        {
        }

        public string Name => m_name;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;

        public int Index => m_index;

        /// <summary>
        /// 64-bit hash of the four parts, hashed the same way as <see cref="FunctionId.HashU64"/>.
        /// </summary>
        public ulong HashU64 => FunctionId.GetHashCodeU64(m_name, m_regularity, m_regular, m_index);

        public override string ToString()
        {
            return m_name + " " + m_regularity + " " + m_regular + " " + m_index;
        }

        public bool Equals(ControlId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            return string.Equals(m_name, other.m_name, StringComparison.Ordinal) && m_regularity == other.m_regularity &&
                   m_regular == other.m_regular && m_index == other.m_index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControlId);
        }

        public override int GetHashCode()
        {
            var hash = HashU64;
            return (int) hash ^ (int) (hash >> 32);
        }
    }
}
