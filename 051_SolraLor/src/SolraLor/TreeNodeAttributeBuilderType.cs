/*
 * Stores a pair value together with a mappedAddress value in an immutable object that is printed,
 * compared and hashed by its content. Objects with equal parts are equal and hash alike, so they
 * group and key together.
 */
namespace SolraLor
{
    internal sealed class TreeNodeAttributeBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _pair;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _mappedAddress;

        [System.Diagnostics.DebuggerHidden]
        public TreeNodeAttributeBuilderType(T0 pair, T1 mappedAddress)
        {
            this._pair = pair;
            this._mappedAddress = mappedAddress;
        }

        public T0 pair
        {
            get { return _pair; }
        }

        /// <summary>
        /// Returns the second constructor argument unchanged. There is no setter, so the value
        /// stays fixed for the object's lifetime.
        /// </summary>
        public T1 mappedAddress
        {
            get { return _mappedAddress; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ pair = ");
            builder.Append(_pair);
            builder.Append(", mappedAddress = ");
            builder.Append(_mappedAddress);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            TreeNodeAttributeBuilderType<T0, T1> other = value as TreeNodeAttributeBuilderType<T0, T1>;
            // Equality needs the same type arguments, then equal pair values and equal
            // mappedAddress values, each checked by its default comparer.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_pair, other._pair) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_mappedAddress, other._mappedAddress);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -1477096905;
            // With part hashes h0 and h1 and multiplier m = -1521134295, the result is (seed·m +
            // h0)·m + h1, with wraparound. Exchanging the parts' values generally changes the
            // result.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_pair);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_mappedAddress);
            return __hash;
        }
    }
}
