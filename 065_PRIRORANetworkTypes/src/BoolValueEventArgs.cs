/*
 * Wraps a single boolean as a serialisable value, with shared True and False instances, an On/Off
 * display form and value-based equality. ProtoInclude tag 100 lets protobuf-net carry
 * InverseTileBitmapDisplayValueEventArgs instances through this contract.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(InverseTileBitmapDisplayValueEventArgs))]
    public class BoolValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly bool m_boolValue;

        // Serialisation constructor.
        protected BoolValueEventArgs()
        {
        }

        public BoolValueEventArgs(bool boolValue)
        {
            m_boolValue = boolValue;
        }

        public static readonly BoolValueEventArgs True = new BoolValueEventArgs(true);
        public static readonly BoolValueEventArgs False = new BoolValueEventArgs(false);

        /// <summary>
        /// Returns one of the two shared instances instead of allocating, so callers receive the
        /// same object for equal inputs.
        /// </summary>
        public static BoolValueEventArgs GetBoolValueEventArgs(bool boolValue)
        {
            return boolValue ? True : False;
        }


        public bool BoolValue => m_boolValue;

        public override string ToString()
        {
            return base.ToString() + " " + m_boolValue;
        }

        public override string ToDisplayString()
        {
            return m_boolValue ? "On" : "Off";
        }

        public bool Equals(BoolValueEventArgs other)
        {
            if (other == null)
                return false;
            // An instance of a derived type does not equal a plain BoolValueEventArgs here, even
            // when the flag is the same.
            if (other.GetType() != GetType())
                return false;

            return m_boolValue.Equals(other.m_boolValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as BoolValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Gives 1 for true and 0 for false.
            return Convert.ToInt32(m_boolValue);
        }
    }
}
