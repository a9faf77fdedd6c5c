/*
 * Pairs two generic values immutably and defines equality, hashing and display over both. This
 * lets two separately created instances with the same contents match each other.
 */
namespace SolraLor
{
    internal sealed class FunctionLoader<T0, T1>
    {
        /// <summary>
        /// Kept out of debugger views; groupableDomain reads the same field.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public FunctionLoader(T0 captionList, T1 firstQuery)
        {
            // No checks are made; each argument is stored once and never changes.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 groupableDomain
        {
            get { return captionList; }
        }

        public T1 data
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null or a different type fails the cast, giving false. Matching parts are required
            // in order: groupableDomain values first, then data values, each with its default
            // comparer.
            FunctionLoader<T0, T1> other = value as FunctionLoader<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The hash is seeded from this class's own constant. Both part hashes are folded in by
            // multiply-and-add, so the same two values in another class usually hash differently.
            return (unchecked(-335231645 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Prints both parts by name inside literal braces; a null part yields an empty slot.
            return string.Format((System.IFormatProvider)null, "{{ groupableDomain = {0}, data = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
