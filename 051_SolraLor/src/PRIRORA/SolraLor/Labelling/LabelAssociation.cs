/*
 * Value type tying an Address to a 16-bit label id, serialized by data contract with the label id
 * written under the member name Id. Equality compares both fields. The event-args class hands one
 * association to event handlers.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor.Labelling
{
    /// <summary>
    /// Describes an IO Component group to Label Id association.
    /// </summary>
    [DataContract(Name = "LabelAssociation")]
    public struct LabelAssociation : IEquatable<LabelAssociation>
    {
        [DataMember(Order = 1)]
        public Address Address { get; private set; }

        [DataMember(Order = 2, Name = "Id")]
        public UInt16 LabelId { get; private set; }

        public LabelAssociation(Address address, UInt16 labelId)
            : this()
        {
            Address = address;
            LabelId = labelId;
        }

        public bool Equals(LabelAssociation other)
        {
            return Address.Equals(other.Address) && LabelId == other.LabelId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // For a struct the boxed type must be exactly LabelAssociation, so the unboxing cast
            // below cannot fail.
            if (obj.GetType() != GetType()) return false;
            return Equals((LabelAssociation) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplication binds tighter than XOR, so only LabelId is scaled: label id 2
                // gives 794, which is XORed with the address hash; unchecked lets any overflow
                // wrap.
                return (Address.GetHashCode() ^ LabelId.GetHashCode() * 397);
            }
        }

        /// <summary>
        /// Sentinel association pairing the fully masked address with label id 0.
        /// </summary>
        public static LabelAssociation Empty = new LabelAssociation(Address.FullyMasked, 0);
    }

    public class LabelAssociationEventArgs : EventArgs
    {
        private readonly LabelAssociation m_labelAssociation;

        public LabelAssociationEventArgs(LabelAssociation labelAssociation)
        {
            m_labelAssociation = labelAssociation;
        }

        public LabelAssociation LabelAssociation { get { return m_labelAssociation; } }
    }
}
