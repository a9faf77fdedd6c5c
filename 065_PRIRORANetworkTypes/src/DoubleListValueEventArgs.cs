/*
 * Carries a list of doubles as a serialisable value with position-by-position equality and an
 * order-sensitive hash. Its text output also handles a null list.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using ProtoBuf;
    using UtilsLib;

    [DataContract]
    [ProtoContract]
    public class DoubleListValueEventArgs : ValueEventArgs
    {
        #region Constructors and Destructor

        /// <summary>
        /// Stores the given list without copying; the public setter also allows the list to be
        /// replaced or set to null later.
        /// </summary>
        public DoubleListValueEventArgs(List<double> doubleListValue)
        {
            DoubleListValue = doubleListValue;
        }

        public DoubleListValueEventArgs()
        {
            DoubleListValue = new List<double>();
        }

        #endregion Constructors and Destructor

        #region Access Functions

        [ProtoMember(1)]
        [DataMember]
        public List<double> DoubleListValue { get; set; }

        #endregion Access Functions

        protected bool Equals(DoubleListValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (other.GetType() != GetType())
                return false;

            // Equal counts are required first so that the indexed lookup into the other list stays
            // in range.
            if (other.DoubleListValue.Count != DoubleListValue.Count)
                return false;

            // double.Equals treats two NaN values as equal, unlike the == operator.
            return !DoubleListValue.Where((t, i) => !t.Equals(other.DoubleListValue[i])).Any();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DoubleListValueEventArgs);
        }

        public override int GetHashCode()
        {
            // For example, [1.0] gives 17*31 + (1.0).GetHashCode(). The unchecked context lets the
            // running product wrap instead of throwing.
            return DoubleListValue == null ? 0 : DoubleListValue.Aggregate(17, (h, d) => unchecked(h * 31 + d.GetHashCode()));
        }

        public override string ToString()
        {
            return DoubleListValue == null ? base.ToString() + " (null list)" : base.ToString() + " " + DoubleListValue.AsString(false, true, " ");
        }
    }
}
