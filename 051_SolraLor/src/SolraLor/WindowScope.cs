/*
 * Holds two generic values as an immutable pair that is compared, hashed and printed by content,
 * using the default comparers of its type arguments.
 */
namespace SolraLor
{
    internal sealed class WindowScope<T0, T1>
    {
        /// <summary>
        /// Kept out of debugger views; domain shows this value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public WindowScope(T0 captionList, T1 firstQuery)
        {
            // Assigned exactly once here; null arguments are stored as they are.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 domain
        {
            get { return captionList; }
        }

        public T1 index
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Gives false when the argument is null or of another type. Otherwise the domain
            // parts, then the index parts, are compared.
            WindowScope<T0, T1> other = value as WindowScope<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // This class's constant seeds the hash, and the domain and index hashes are then
            // combined by multiply-and-add, in that order.
            return (unchecked(260662638 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For example, parts null and 0 give "{ domain = , index = 0 }".
            return string.Format((System.IFormatProvider)null, "{{ domain = {0}, index = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
