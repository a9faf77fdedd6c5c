/*
 * Immutable pair of a Families set and a name, compared by value so it can serve as a dictionary
 * or lookup key.
 */
using System;

namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Opaque key that can be matched against a ParameterMappingKeyAttribute.
    /// </summary>
    public sealed class ParameterMappingKey : IEquatable<ParameterMappingKey>
    {
        #region Constructor/destructor

        public ParameterMappingKey(Families families, string name)
        {
            m_families = families;
            m_name = name;
        }

        #endregion

        #region Implementation

        public Families Families
        {
            get { return m_families; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}]", Name, Families);
        }

        public bool Equals(ParameterMappingKey other)
        {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;

            // Both parts must match: the same families and an ordinal-equal name, with two null
            // names counting as equal.
            return Families == other.Families && Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ParameterMappingKey);
        }

        /// <summary>
        /// Mixes the families value, multiplied by 397, with the name's hash; a null name
        /// contributes 0, which agrees with Equals treating two null names as equal.
        /// </summary>
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            return (((int) m_families) * 397) ^ (m_name != null ? m_name.GetHashCode() : 0);
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        #endregion

        private readonly Families m_families;
        private readonly string m_name;
    }
}
