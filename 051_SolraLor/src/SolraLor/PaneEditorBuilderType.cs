/*
 * Binds a groupableDomain value to a data value in one sealed, read-only object. ToString, Equals
 * and GetHashCode all derive from both parts. Because the class is sealed, the as-cast in Equals
 * matches only this exact instantiation, so no subclass can affect equality.
 */
namespace SolraLor
{
    internal sealed class PaneEditorBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _groupableDomain;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _data;

        /// <summary>
        /// The constructor stores the arguments unchanged. Any later mutation of a referenced
        /// object shows through the getters and changes the hash, so such objects should not be
        /// mutated while used as keys.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public PaneEditorBuilderType(T0 groupableDomain, T1 data)
        {
            this._groupableDomain = groupableDomain;
            this._data = data;
        }

        public T0 groupableDomain
        {
            get { return _groupableDomain; }
        }

        public T1 data
        {
            get { return _data; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ groupableDomain = ");
            builder.Append(_groupableDomain);
            builder.Append(", data = ");
            builder.Append(_data);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            PaneEditorBuilderType<T0, T1> other = value as PaneEditorBuilderType<T0, T1>;
            // Returns false for null or other types. Otherwise each part is checked with
            // EqualityComparer.Default, which uses IEquatable when a type implements it.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_groupableDomain, other._groupableDomain) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_data, other._data);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = 1089454465;
            // The hash mixes the seed with groupableDomain first and then with data, multiplying
            // by -1521134295 each time and wrapping on overflow.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_groupableDomain);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_data);
            return __hash;
        }
    }
}
