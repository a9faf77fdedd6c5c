/*
 * Holds two values of caller-chosen types as one read-only object with equality based on content.
 * Equals and GetHashCode both work through the default comparer of each part, in the same order.
 * As a result, two instances with equal parts match when used as dictionary keys, in Distinct or
 * in GroupBy, and ToString prints both parts.
 */
namespace SolraLor
{
    internal sealed class ContextSetBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _i;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _reverseMappedAddress;

        [System.Diagnostics.DebuggerHidden]
        public ContextSetBuilderType(T0 i, T1 reverseMappedAddress)
        {
            this._i = i;
            this._reverseMappedAddress = reverseMappedAddress;
        }

        /// <summary>
        /// The first value is exposed as a method, so callers read it as i(), while the second
        /// value is a property.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public T0 i()
        {
            return _i;
        }

        public T1 reverseMappedAddress
        {
            get { return _reverseMappedAddress; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // ToString prints the first value under this literal label rather than under the name
            // i, so anyone searching logs or debugger text must look for the literal.
            builder.Append("{ <>h__TransparentIdentifier0 = ");
            builder.Append(_i);
            builder.Append(", reverseMappedAddress = ");
            builder.Append(_reverseMappedAddress);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ContextSetBuilderType<T0, T1> other = value as ContextSetBuilderType<T0, T1>;
            // A null argument, or a pair with other type arguments, fails the as-cast and gives
            // false. Otherwise each part is compared by its type's default comparer, which counts
            // two nulls as equal.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_i, other._i) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_reverseMappedAddress, other._reverseMappedAddress);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -1727539626;
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_i);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_reverseMappedAddress);
            return __hash;
        }
    }
}
