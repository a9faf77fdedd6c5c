/*
 * Holds two generic values as an immutable pair and compares, hashes and formats it by content,
 * using the default comparer of each type argument.
 */
namespace SolraLor
{
    internal sealed class IconEventArgs<T0, T1>
    {
        /// <summary>
        /// Not shown in the debugger; registeredHostId exposes it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public IconEventArgs(T0 captionList, T1 firstQuery)
        {
            // Stores the arguments as given, with no null checks and no later mutation.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 registeredHostId
        {
            get { return captionList; }
        }

        public T1 snapshottedHost
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or any other type ends in false. The second parts are compared only
            // when the first parts are equal.
            IconEventArgs<T0, T1> other = value as IconEventArgs<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes a class-specific constant with the first part's hash and then the second
            // part's hash, each step multiplying before it adds.
            return (unchecked(-1483453944 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For example, parts 5 and null give "{ registeredHostId = 5, snapshottedHost =  }":
            // the null part formats as empty text.
            return string.Format((System.IFormatProvider)null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
