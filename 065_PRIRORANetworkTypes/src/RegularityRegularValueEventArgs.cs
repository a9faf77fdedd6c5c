/*
 * Pairs a regularity with an integer as an event payload. It has a shared NotSet instance, and its
 * value equality needs the same runtime type and both parts equal.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class RegularityRegularValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// This default instance is shared, and the private setters keep code outside the class
        /// from changing it.
        /// </summary>
        public static readonly RegularityRegularValueEventArgs NotSet = new RegularityRegularValueEventArgs();

        [ProtoMember(1), DataMember]
        public AssignerRegularity Regularity { get; private set; }

        [ProtoMember(2), DataMember]
        public int Regular { get; private set; }

        public RegularityRegularValueEventArgs()
        {
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
        }

        public RegularityRegularValueEventArgs(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        public override string ToString()
        {
            return base.ToString() + " " + Regularity + " " + Regular;
        }

        public override string ToDisplayString()
        {
            // The 000 format pads the number to at least three digits, so 7 gives 007 and 1234
            // stays 1234; the regularity text comes from AssignerRegularityHelper.Label.
            return String.Format("{0} {1:000}", AssignerRegularityHelper.Label(Regularity), Regular);
        }

        public bool Equals(RegularityRegularValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.GetType() != GetType())
                return false;
            return Regularity == other.Regularity && Regular == other.Regular;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RegularityRegularValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so this is (regularity << 16) ^ Regular; a regularity
            // that converts to 2, with Regular 5, gives 131072 ^ 5 = 131077.
            return Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) << 16 ^ Regular;
        }
    }
}
