/*
 * Carries a set of integers as an event payload. The property creates an empty set on first read,
 * so callers never see null, even after deserialization or after null is assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class IntHashSetValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private HashSet<int> m_intHashSetValue;

        public IntHashSetValueEventArgs(HashSet<int> intHashSetValue)
        {
            IntHashSetValue = intHashSetValue;
        }

        public IntHashSetValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public HashSet<int> IntHashSetValue
        {
            get { return m_intHashSetValue ?? (m_intHashSetValue = new HashSet<int>()); }
            set { m_intHashSetValue = value; }
        }

        public override string ToString()
        {
            return base.ToString() + " " + IntHashSetValue;            
        }

        /// <summary>
        /// Writes each value followed by one space, in the set's enumeration order, so a set
        /// holding 4 and 9 can give "4 9 "; an empty set gives an empty string.
        /// </summary>
        public override string ToDisplayString()
        {
            var hashSetString = new StringBuilder();
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (int constellationValue in IntHashSetValue)
            {
                hashSetString.Append(constellationValue).Append(" ");
            }
            return hashSetString.ToString();
        }
    }
}
