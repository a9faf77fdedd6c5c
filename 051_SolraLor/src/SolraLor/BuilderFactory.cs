/*
 * Wraps two generic values as an immutable pair that compares, hashes and prints by content.
 * Equals and GetHashCode both read the two stored fields, which keeps equal pairs on equal hashes.
 */
namespace SolraLor
{
    internal sealed class BuilderFactory<T0, T1>
    {
        /// <summary>
        /// Hidden in the debugger; the transparentIdentifier property exposes the same value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public BuilderFactory(T0 captionList, T1 firstQuery)
        {
            // Nothing is checked or copied: null parts are accepted and kept as is.
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 transparentIdentifier
        {
            get { return captionList; }
        }

        public T1 reverseMappedAddress
        {
            get { return firstQuery; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument, an unrelated type or a differently typed pair fails the cast and
            // gives false. After that, the first parts must match under their default comparer
            // before the second parts are compared.
            BuilderFactory<T0, T1> other = value as BuilderFactory<T0, T1>;
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, other.captionList) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The hash starts from a class-specific constant, then adds the first part's hash,
            // multiplies, and adds the second part's hash. A null part contributes the default
            // comparer's hash for null.
            return (unchecked(-1605070860 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The label for the first part differs from the property name transparentIdentifier
            // and is printed as it stands. Null parts print as empty text.
            return string.Format((System.IFormatProvider)null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[]{captionList?.ToString(), firstQuery?.ToString()});
        }
    }
}
