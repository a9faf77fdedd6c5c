/*
 * Bundles two generic values into an immutable pair whose equality, hash and text depend on both
 * values. Instances built from equal parts are interchangeable as keys.
 */
namespace SolraLor
{
    internal sealed class DriveTree<T0, T1>
    {
        /// <summary>
        /// Suppressed in debugger displays; the domain property shows this value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public DriveTree(T0 captionList, T1 firstQuery)
        {
            // Assigned once here; no validation, so either part may be null.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 domain
        {
            get { return captionList; }
        }

        public T1 signalCarrier
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The cast fails for null and for any other type, so those give false. Then domain
            // values and signalCarrier values are compared with their default comparers, in that
            // order.
            DriveTree<T0, T1> other = value as DriveTree<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The product of this class's constant and the multiplier seeds the hash. Each part's
            // hash is then added and multiplied in turn, and this keeps equal pairs on equal
            // hashes.
            return (unchecked(-306684258 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Output reads "{ domain = a, signalCarrier = b }". A null part becomes empty text
            // through the null-conditional call.
            return string.Format((System.IFormatProvider)null, "{{ domain = {0}, signalCarrier = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
