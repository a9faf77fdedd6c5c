/*
 * Holds a list of booleans as a serialisable value, exposes it read-only, and compares and hashes
 * it element by element in order. Two instances match only when their lengths and every position
 * agree.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using ProtoBuf;
    using UtilsLib;

    [DataContract]
    [ProtoContract]
    public class BoolListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly List<bool> m_boolListValue;

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes the caller makes to
        /// it show through BoolListValue.
        /// </summary>
        public BoolListValueEventArgs(List<bool> boolListValue)
        {
            m_boolListValue = boolListValue;
        }

        public BoolListValueEventArgs()
        {
            m_boolListValue = new List<bool>();
        }

        public ReadOnlyCollection<bool> BoolListValue => m_boolListValue.AsReadOnly();

        public override string ToString()
        {
            return base.ToString() + " " + string.Join(",", m_boolListValue);
        }

        public override object Clone()
        {
            // Builds a new list from the elements so the clone and the original do not share
            // storage.
            return new BoolListValueEventArgs(new List<bool>(m_boolListValue));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BoolListValueEventArgs);
        }

        protected bool Equals(BoolListValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (other.GetType() != GetType())
                return false;

            if (other.BoolListValue.Count != BoolListValue.Count)
                return false;

            // The counts match at this point, so indexing the other list by each position stays in
            // range.
            return !BoolListValue.Where((t, i) => other.BoolListValue[i] != t).Any();
        }

        public override int GetHashCode()
        {
            // The hash depends on order. For example, [true, false] gives (17*31+1)*31+0 = 16368.
            return m_boolListValue == null ? 0 : unchecked(m_boolListValue.Aggregate(17, (h, b) => h * 31 + b.GetHashCode()));
        }
    }
}
