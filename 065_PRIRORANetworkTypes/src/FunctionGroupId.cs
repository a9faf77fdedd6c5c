using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Identifies a function group by name, regularity, regular and index. Two ids are equal
    /// only if their exact type and all four parts match.
    /// </summary>
    public class FunctionGroupId : IEquatable<FunctionGroupId>
    {
        private readonly string m_name;

        private readonly AssignerRegularity m_regularity;

        private readonly int m_regular;

        private readonly int m_index;

        public FunctionGroupId(string name, AssignerRegularity regularity, int regular, int index)
        {
            m_name = name ?? string.Empty;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
        }

        public FunctionGroupId(FunctionGroupId id)
            : this(id.Name, id.Regularity, id.Regular, id.Index)
        {
        }

        public string Name => m_name;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;

        public int Index => m_index;

        public override string ToString()
        {
            return m_name + " " + m_regularity + " " + m_regular + " " + m_index;
        }

        public bool Equals(FunctionGroupId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            return string.Equals(m_name, other.m_name, StringComparison.Ordinal) && m_regularity == other.m_regularity &&
                   m_regular == other.m_regular && m_index == other.m_index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupId);
        }

        public override int GetHashCode()
        {
            var hash = FunctionId.GetHashCodeU64(m_name, m_regularity, m_regular, m_index);
            return (int) hash ^ (int) (hash >> 32);
        }
    }
}
