/*
 * Pairs a domain value with an index value as a read-only object. Its Equals, GetHashCode and
 * ToString all use both parts. Two pairs with equal parts therefore compare equal and land in the
 * same hash bucket.
 */
namespace SolraLor
{
    internal sealed class IndexedDomain<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _domain;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _index;

        [System.Diagnostics.DebuggerHidden]
        public IndexedDomain(T0 domain, T1 index)
        {
            this._domain = domain;
            this._index = index;
        }

        public T0 domain
        {
            get { return _domain; }
        }

        public T1 index
        {
            get { return _index; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // A null part goes to StringBuilder.Append as a null object, which appends nothing.
            // For example, a null domain with index 3 prints as "{ domain = , index = 3 }".
            builder.Append("{ domain = ");
            builder.Append(_domain);
            builder.Append(", index = ");
            builder.Append(_index);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            IndexedDomain<T0, T1> other = value as IndexedDomain<T0, T1>;
            // The as-cast turns null and foreign types into false. After that, domain is compared
            // first and index only if domain matched.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_domain, other._domain) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_index, other._index);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = 1639725037;
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_domain);
            // A null part hashes to 0 under the default comparer, so null values still give a
            // stable hash.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_index);
            return __hash;
        }
    }
}
