/*
 * Keeps two generic values as an immutable, content-compared pair. The same two fields drive
 * Equals, GetHashCode and ToString, which keeps equality and hashing consistent.
 */
namespace SolraLor
{
    internal sealed class MethodSettings<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger views; read it through groupingId.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public MethodSettings(T0 captionList, T1 firstQuery)
        {
            // Both values are stored exactly once; either may be null.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 groupingId
        {
            get { return captionList; }
        }

        public T1 domain
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The cast gives null for null input or another type, and Equals then returns false.
            // Otherwise groupingId parts, then domain parts, are compared by their default
            // comparers.
            MethodSettings<T0, T1> other = value as MethodSettings<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed comes from a constant fixed for this class. Part hashes are combined by
            // multiply-and-add in declaration order, so reversed contents usually hash
            // differently.
            return (unchecked(-479543836 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Shows both parts by name; a null part shows as empty text rather than causing an
            // error.
            return string.Format((System.IFormatProvider)null, "{{ groupingId = {0}, domain = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
