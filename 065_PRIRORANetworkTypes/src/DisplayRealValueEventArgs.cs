/*
 * Extends a real value with a second number, EffectiveValue, which is serialised with it and
 * included in text, equality and hashing.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class DisplayRealValueEventArgs : RealValueEventArgs
    {
        #region Fields

        [ProtoMember(1)]
        [DataMember]
        public readonly double EffectiveValue;

        #endregion Fields

        #region Constructors and Destructor

        /// <summary>
        /// The first value goes to the base class; the second is kept as EffectiveValue.
        /// </summary>
        public DisplayRealValueEventArgs(double realValue, double effectiveValue)
            : base(realValue)
        {
            EffectiveValue = effectiveValue;
        }

        //// For protobuf-net reflection
        public DisplayRealValueEventArgs()
        {
        }

        #endregion Constructors and Destructor

        public override string ToString()
        {
            return base.ToString() + " (" + EffectiveValue + ")";
        }

        public bool Equals(DisplayRealValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;

            // Both the effective value and the value compared by the base class's Equals must
            // match.
            return EffectiveValue.Equals(other.EffectiveValue) && base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as DisplayRealValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Combines the effective value's hash with the base hash by XOR, covering the same
            // data Equals compares.
            return EffectiveValue.GetHashCode() ^ base.GetHashCode();
        }
    }
}
