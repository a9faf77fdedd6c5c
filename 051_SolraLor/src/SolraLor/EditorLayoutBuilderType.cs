/*
 * Bundles an orderedComponentSet value and an io value into one immutable object. Its text,
 * equality and hash are all built from both parts in a fixed order. Instances can therefore be
 * compared, grouped or used as keys by content rather than by reference.
 */
namespace SolraLor
{
    internal sealed class EditorLayoutBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _orderedComponentSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _io;

        [System.Diagnostics.DebuggerHidden]
        public EditorLayoutBuilderType(T0 orderedComponentSet, T1 io)
        {
            this._orderedComponentSet = orderedComponentSet;
            this._io = io;
        }

        public T0 orderedComponentSet
        {
            get { return _orderedComponentSet; }
        }

        public T1 io
        {
            get { return _io; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ orderedComponentSet = ");
            builder.Append(_orderedComponentSet);
            builder.Append(", io = ");
            builder.Append(_io);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            EditorLayoutBuilderType<T0, T1> other = value as EditorLayoutBuilderType<T0, T1>;
            // Null, any other type, or another instantiation of this class with different type
            // arguments all give false. Otherwise both parts must match under their default
            // comparers, first orderedComponentSet and then io.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_orderedComponentSet, other._orderedComponentSet) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_io, other._io);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The hash starts from a fixed seed. For each part in turn it multiplies by
            // -1521134295 and adds that part's hash, wrapping on overflow in the default unchecked
            // context. With part hashes h0 and h1 and multiplier m, the result is (seed·m + h0)·m
            // + h1, so swapping the two values usually changes the hash.
            int __hash = 160540483;
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_orderedComponentSet);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_io);
            return __hash;
        }
    }
}
