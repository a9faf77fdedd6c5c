/*
 * Stores two generic values as a read-only pair compared by content. Equals requires both parts to
 * match, and GetHashCode mixes both, so equal pairs always hash alike.
 */
namespace SolraLor
{
    internal sealed class FunctionList<T0, T1>
    {
        /// <summary>
        /// Hidden from the debugger; groupingId presents it instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public FunctionList(T0 captionList, T1 firstQuery)
        {
            // The parts are kept exactly as passed, nulls included; the class offers no setters.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 groupingId
        {
            get { return captionList; }
        }

        public T1 groupable
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Returns false for null or a non-matching type. The groupable parts are compared only
            // after the groupingId parts are found equal.
            FunctionList<T0, T1> other = value as FunctionList<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a constant specific to this class, adds the first part's hash,
            // multiplies, then adds the second part's hash.
            return (unchecked(-1944608649 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For example, parts 2 and "x" print "{ groupingId = 2, groupable = x }". Null parts
            // print as empty.
            return string.Format((System.IFormatProvider)null, "{{ groupingId = {0}, groupable = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
