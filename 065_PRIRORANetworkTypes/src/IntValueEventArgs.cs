/*
 * Wraps one integer as an event payload, with value equality based on the exact runtime type and
 * the number.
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
    public class IntValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        public readonly int IntValue;

        public IntValueEventArgs(int intValue)
        {
            IntValue = intValue;
        }

        public IntValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public override string ToString()
        {
            return base.ToString() + " " + IntValue;
        }

        public override string ToDisplayString()
        {
            // Invariant culture keeps the text the same on every machine, so -1500 gives "-1500"
            // with no group separators.
            return IntValue.ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(IntValueEventArgs other)
        {
            if (other == null)
                return false;
            // Requiring the same runtime type keeps a subclass from equalling a base instance that
            // holds the same number.
            if (other.GetType() != GetType())
                return false;
            return IntValue.Equals(other.IntValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as IntValueEventArgs);
        }

        public override int GetHashCode()
        {
            // The value itself is its hash, so equal values always hash the same.
            return IntValue;
        }
    }
}
