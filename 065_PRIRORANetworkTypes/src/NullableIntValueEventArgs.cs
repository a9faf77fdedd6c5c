/*
 * Wraps an optional integer as an event payload. A missing value is its own state and compares
 * equal only to another missing value of the same type.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    [ProtoContract, DataContract]
    public class NullableIntValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        public readonly int? NullableIntValue;

        public NullableIntValueEventArgs() { /* Required by ProtoBuf.Net */ NullableIntValue = null; }

        public NullableIntValueEventArgs(int? nullableIntValue)
        {
            NullableIntValue = nullableIntValue;
        }

        public override string ToString()
        {
            return base.ToString() + " " + NullableIntValue;
        }

        public override string ToDisplayString()
        {
            // A missing value shows as "-"; otherwise the number uses the current culture's
            // default integer formatting.
            return NullableIntValue.HasValue ? NullableIntValue.ToString() : "-";
        }

        public bool Equals(NullableIntValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;
            // Nullable equality treats two nulls as equal, and null against any number as unequal.
            return NullableIntValue.Equals(other.NullableIntValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as NullableIntValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Null hashes as 0, the same as a stored 0; Equals still tells them apart.
            return NullableIntValue ?? 0;
        }
    }
}
