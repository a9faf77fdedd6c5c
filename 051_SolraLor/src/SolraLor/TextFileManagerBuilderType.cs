/*
 * Couples an id value with a domain value in an immutable object. Its equality and hash come from
 * both parts in order, and its text shows both. This lets such pairs be deduplicated or looked up
 * by content.
 */
namespace SolraLor
{
    internal sealed class TextFileManagerBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _id;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _domain;

        [System.Diagnostics.DebuggerHidden]
        public TextFileManagerBuilderType(T0 id, T1 domain)
        {
            this._id = id;
            this._domain = domain;
        }

        public T0 id
        {
            get { return _id; }
        }

        public T1 domain
        {
            get { return _domain; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each part is appended through its own ToString. For example, an id of 7 and a domain
            // that prints as D yield "{ id = 7, domain = D }".
            builder.Append("{ id = ");
            builder.Append(_id);
            builder.Append(", domain = ");
            builder.Append(_domain);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            TextFileManagerBuilderType<T0, T1> other = value as TextFileManagerBuilderType<T0, T1>;
            // An argument that is not this exact instantiation yields false. Two nulls in matching
            // positions count as equal.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_id, other._id) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_domain, other._domain);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = 1600273901;
            // Each step multiplies by -1521134295 and adds the next part's hash, with overflow
            // wrapping. Because the id's hash is added first, it is multiplied once more than the
            // domain's hash.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_id);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_domain);
            return __hash;
        }
    }
}
