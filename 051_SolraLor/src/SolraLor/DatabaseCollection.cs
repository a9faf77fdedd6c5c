/*
 * Keeps two generic values together as one read-only unit. Equality, hash and text are all derived
 * from the pair of stored fields, so two instances with equal parts count as the same value.
 */
namespace SolraLor
{
    internal sealed class DatabaseCollection<T0, T1>
    {
        /// <summary>
        /// Not browsable in the debugger; read it through sequenceNumber instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public DatabaseCollection(T0 captionList, T1 firstQuery)
        {
            // Stores both arguments unchanged; nulls are allowed and there is no later way to
            // change either field.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 sequenceNumber
        {
            get { return captionList; }
        }

        public T1 isValid
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // False when the argument is null or not exactly this closed generic type. Otherwise
            // the parts are compared in order with default comparers, stopping at the first
            // mismatch.
            DatabaseCollection<T0, T1> other = value as DatabaseCollection<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // A seed unique to this class is combined with each part's hash by multiply-and-add,
            // first then second, so the order of the parts matters to the result.
            return (unchecked(355390036 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For example, parts 7 and true print "{ sequenceNumber = 7, isValid = True }". A null
            // part leaves its slot empty rather than throwing.
            return string.Format((System.IFormatProvider)null, "{{ sequenceNumber = {0}, isValid = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
