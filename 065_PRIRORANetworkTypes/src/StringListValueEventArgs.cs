using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Carries a list of alternative strings, for example one text in several lengths; the
    /// display picks the longest one that fits.
    /// </summary>
    [ProtoContract, DataContract]
    public class StringListValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private List<string> m_stringListValue;

        public StringListValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public StringListValueEventArgs(IEnumerable<string> stringListValue)
        {
            m_stringListValue = stringListValue?.ToList();
        }

        public List<string> StringListValue
        {
            // Creates the list on first read, so a message without a list reads as empty.
            get { return m_stringListValue ?? (m_stringListValue = new List<string>()); }
        }

        /// <summary>
        /// Returns the longest string, the first one on a tie.
        /// </summary>
        public string LongestString()
        {
            return StringNotLongerThan(int.MaxValue);
        }

        /// <summary>
        /// Returns the longest string no longer than maxChars, or "" when none fits; among equally
        /// long fits the first one wins, as with the prepare data's legends.
        /// </summary>
        public string StringNotLongerThan(int maxChars)
        {
            var candidate = string.Empty;
            foreach (var thisOne in StringListValue)
            {
                if (thisOne != null && candidate.Length < thisOne.Length && thisOne.Length <= maxChars)
                    candidate = thisOne;
            }
            return candidate;
        }

        public override string ToString()
        {
            return base.ToString() + " [" + string.Join(", ", StringListValue) + "]";
        }

        public override string ToDisplayString()
        {
            return LongestString();
        }

        public bool Equals(StringListValueEventArgs other)
        {
            if (other == null)
                return false;
            // Exact type match keeps a subclass from comparing equal to this base class.
            if (other.GetType() != GetType())
                return false;
            return StringListValue.SequenceEqual(other.StringListValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as StringListValueEventArgs);
        }

        public override int GetHashCode()
        {
            return StringListValue.Aggregate(17, (hash, text) => hash * 31 + (text?.GetHashCode() ?? 0));
        }
    }
}
