/*
 * Groups two generic values into an immutable pair whose Equals, GetHashCode and ToString all
 * depend on both values, so contents decide identity.
 */
namespace SolraLor
{
    internal sealed class ServerQueue<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger displays; orderedComponentSet reads it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public ServerQueue(T0 captionList, T1 firstQuery)
        {
            // Both fields are set once from the arguments, with no validation.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 orderedComponentSet
        {
            get { return captionList; }
        }

        public T1 io
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Fails for null and for other types. The parts are compared first to first and second
            // to second, and the comparison stops at the first unequal pair.
            ServerQueue<T0, T1> other = value as ServerQueue<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Seeds with a class-specific constant, then folds in the first and second part hashes
            // by multiply-and-add, so equal parts always yield equal hashes.
            return (unchecked(-268448422 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Renders as "{ orderedComponentSet = a, io = b }", and a null part renders empty.
            return string.Format((System.IFormatProvider)null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
