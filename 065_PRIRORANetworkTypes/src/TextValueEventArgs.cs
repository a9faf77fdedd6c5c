using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Carries one text value; equality and hash both follow that text (ordinal).
    /// </summary>
    [ProtoContract, DataContract]
    public class TextValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private readonly string m_txtValue = string.Empty;

        public TextValueEventArgs() { /* Required by ProtoBuf.Net */ }

        /// <summary>
        /// A null text is stored as empty, so TxtValue never returns null.
        /// </summary>
        public TextValueEventArgs(string txtValue)
        {
            m_txtValue = txtValue ?? string.Empty;
        }

        public string TxtValue => m_txtValue ?? string.Empty;

        public override string ToString()
        {
            return base.ToString() + " " + TxtValue;
        }

        public override string ToDisplayString()
        {
            return TxtValue;
        }

        public bool Equals(TextValueEventArgs other)
        {
            if (other == null)
                return false;
            // Exact type match keeps a subclass from comparing equal to this base class.
            if (other.GetType() != GetType())
                return false;
            return string.Equals(TxtValue, other.TxtValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as TextValueEventArgs);
        }

        public override int GetHashCode()
        {
            return TxtValue.GetHashCode();
        }
    }
}
