/*
 * Stores two generic values as a read-only pair and gives it content-based equality, hashing and
 * text, so equal contents mean equal instances.
 */
namespace SolraLor
{
    internal sealed class PackageTable<T0, T1>
    {
        /// <summary>
        /// Not browsable in the debugger; Id exposes this value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public PackageTable(T0 captionList, T1 firstQuery)
        {
            // The arguments are stored unchanged and unchecked, so null parts are possible.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 Id
        {
            get { return captionList; }
        }

        public T1 Domain
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null or a differently typed argument gives false. Otherwise the Id parts, then the
            // Domain parts, must match under their default comparers.
            PackageTable<T0, T1> other = value as PackageTable<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // A constant particular to this class starts the hash, and each part's hash is then
            // multiplied in and added, first part before second.
            return (unchecked(1734999787 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // For example, parts 4 and null print "{ Id = 4, Domain =  }".
            return string.Format((System.IFormatProvider)null, "{{ Id = {0}, Domain = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
