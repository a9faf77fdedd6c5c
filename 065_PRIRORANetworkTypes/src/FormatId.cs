using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names a channel format ("Mono", "5.1", "7.1.4") and its number of components, counting
    /// the LFE, so 7.1.4 has 12.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class FormatId : IEquatable<FormatId>
    {
        [ProtoMember(1)]
        [DataMember]
        private string m_name;

        [ProtoMember(2)]
        [DataMember]
        private int m_numComponents;

        // Serialisation constructor.
        private FormatId()
        {
        }

        public FormatId(string name, int numComponents)
        {
            m_name = name;
            m_numComponents = numComponents;
        }

        public string Name => m_name;

        public int NumComponents => m_numComponents;

        public override string ToString()
        {
            return m_name + " (" + m_numComponents + ")";
        }

        public bool Equals(FormatId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(m_name, other.m_name, StringComparison.Ordinal) && m_numComponents == other.m_numComponents;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FormatId);
        }

        public override int GetHashCode()
        {
            return ((m_name != null ? m_name.GetHashCode() : 0) * 397) ^ m_numComponents;
        }
    }
}
