/*
 * Holds two values of generic types as a read-only pair with value semantics. Equality, hashing
 * and the text form all use both parts, so two separately built pairs with equal contents behave
 * as the same key.
 */
namespace SolraLor
{
    internal sealed class BookmarkDictionary<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger views, so the value shows only once, through the pair property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public BookmarkDictionary(T0 captionList, T1 firstQuery)
        {
            // Both parts are stored as given, null included, and are never reassigned.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 pair
        {
            get { return captionList; }
        }

        public T1 mappedAddress
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The `as` cast yields null for a null argument or any other type, including this
            // class with other type arguments, so Equals returns false. Otherwise each part is
            // compared with its type's default comparer, and the second is checked only if the
            // first matches.
            BookmarkDictionary<T0, T1> other = value as BookmarkDictionary<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // A constant fixed for this class seeds the hash. The first part's hash is folded in
            // by multiply-and-add, then the second part's the same way, so swapping the two values
            // usually changes the result.
            return (unchecked(-1041083611 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces. A null part prints as nothing, so parts 3 and
            // null give "{ pair = 3, mappedAddress =  }".
            return string.Format((System.IFormatProvider)null, "{{ pair = {0}, mappedAddress = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
