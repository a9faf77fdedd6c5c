using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Identifies an assigner function by name, regularity, regular and index. Two ids are equal
    /// only if their exact type and all four parts match; <see cref="HashU64"/> is the 64-bit key
    /// the assigner files functions under, so it depends on the same four parts.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class FunctionId : IEquatable<FunctionId>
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
        protected FunctionId()
        {
            m_name = string.Empty;
        }

        public FunctionId(string name, AssignerRegularity regularity, int regular, int index)
        {
            m_name = name ?? string.Empty;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
        }

        public FunctionId(FunctionId functionId)
            : this(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index)
        {
        }

        public string Name => m_name;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;

        public int Index => m_index;

        /// <summary>
        /// 64-bit hash of the four parts; equal to <see cref="GetHashCodeU64"/> for the same parts.
        /// </summary>
        public ulong HashU64 => GetHashCodeU64(m_name, m_regularity, m_regular, m_index);

        /// <summary>
        /// Hashes the parts of a function id without building one. FNV-1a over the name's
        /// characters, then over regularity, regular and index.
        /// </summary>
        public static ulong GetHashCodeU64(string name, AssignerRegularity regularity, int regular, int index)
        {
            return IdHash.Combine(IdHash.Combine(IdHash.Combine(IdHash.OfString(name), (uint) regularity), (uint) regular), (uint) index);
        }

        public override string ToString()
        {
            return m_name + " " + m_regularity + " " + m_regular + " " + m_index;
        }

        public bool Equals(FunctionId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            return string.Equals(m_name, other.m_name, StringComparison.Ordinal) && m_regularity == other.m_regularity &&
                   m_regular == other.m_regular && m_index == other.m_index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionId);
        }

        public override int GetHashCode()
        {
            var hash = HashU64;
            return (int) hash ^ (int) (hash >> 32);
        }
    }

    /// <summary>
    /// 64-bit FNV-1a hashing shared by the assigner id types.
    /// </summary>
    internal static class IdHash
    {
        private const ulong OffsetBasis = 14695981039346656037UL;
        private const ulong Prime = 1099511628211UL;

        internal static ulong OfString(string text)
        {
            var hash = OffsetBasis;
            if (text != null)
            {
                foreach (var c in text)
                {
                    hash = (hash ^ (byte) c) * Prime;
                    hash = (hash ^ (byte) (c >> 8)) * Prime;
                }
            }
            return hash;
        }

        internal static ulong Combine(ulong hash, uint value)
        {
            for (var shift = 0; shift < 32; shift += 8)
                hash = (hash ^ ((value >> shift) & 0xFF)) * Prime;
            return hash;
        }
    }
}
