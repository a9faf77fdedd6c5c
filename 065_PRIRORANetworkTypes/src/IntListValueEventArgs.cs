/*
 * Carries an ordered list of integers as an event payload with value equality: two messages are
 * equal when they have the same runtime type and the same elements in the same order. The list
 * property creates an empty list on first read. The hash reads the field directly, so a null list
 * and an empty one hash alike, which matches Equals. ProtoInclude tag 100 lets the regularity
 * subclass travel under this contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, ProtoInclude(100, typeof(RegularityIntListValueEventArgs)), DataContract]
    public class IntListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private List<int> m_IntListValue;

        public IntListValueEventArgs(List<int> intListValue)
        {
            IntListValue = intListValue;
        }

        public IntListValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public List<int> IntListValue
        {
            get { return m_IntListValue ?? (m_IntListValue = new List<int>()); }
            set { m_IntListValue = value; }
        }

        public override string ToString()
        {
            return base.ToString() + " " + IntListValue;
        }

        /// <summary>
        /// Writes each element followed by a space, in list order, so [3,1,3] gives "3 1 3 ".
        /// </summary>
        public override string ToDisplayString()
        {
            var listString = new StringBuilder();
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (int intListValue in IntListValue)
            {
                listString.Append(intListValue).Append(" ");
            }
            return listString.ToString();
        }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for any other type, and the typed overload turns that into
            // false.
            return Equals(obj as IntListValueEventArgs);
        }

        protected bool Equals(IntListValueEventArgs other)
        {
            // by convention
            // ReSharper disable once ArrangeRedundantParentheses
            if ((object) other == null) return false;

            // by convention
            if (ReferenceEquals(other, this)) return true;

            // Requiring the exact type keeps a base-class list from equalling a subclass instance
            // with the same elements.
            if (other.GetType() != GetType()) return false;

            // Reading IntListValue on both sides means a null list counts as empty, so it equals
            // an empty list.
            if (other.IntListValue.Count != IntListValue.Count) return false;

            for(var index = 0; index < IntListValue.Count; index++) 
            {
                if(IntListValue[index] != other.IntListValue[index])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the list contents in order, so equal-valued messages hash the same.
            var hash = 17;
            // The field is read instead of the property, so hashing never allocates a list. Null
            // and empty both give 17, and [1,2] gives 17*31+1 = 528, then 528*31+2 = 16370.
            if (m_IntListValue != null)
            {
                foreach (int value in m_IntListValue)
                {
                    // unchecked lets the hash of a long list wrap around instead of throwing in a
                    // checked build.
                    hash = unchecked(hash * 31 + value);
                }
            }
            return hash;
        }
    }
}
