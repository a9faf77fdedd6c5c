/*
 * Groups an identifier with a domain value as a read-only pair with equality, hashing and text
 * based on content. The first constructor argument is named property but is exposed and printed as
 * Id.
 */
namespace SolraLor
{
    internal sealed class StoreScopeBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _property;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _domain;

        [System.Diagnostics.DebuggerHidden]
        public StoreScopeBuilderType(T0 property, T1 domain)
        {
            this._property = property;
            this._domain = domain;
        }

        /// <summary>
        /// Returns the value passed as the first constructor argument, which is held in _property.
        /// </summary>
        public T0 Id
        {
            get { return _property; }
        }

        public T1 Domain
        {
            get { return _domain; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ Id = ");
            builder.Append(_property);
            builder.Append(", Domain = ");
            builder.Append(_domain);
            builder.Append(" }");
            // For example, an Id of 5 and a null domain print as "{ Id = 5, Domain =  }", because
            // appending null adds nothing.
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            StoreScopeBuilderType<T0, T1> other = value as StoreScopeBuilderType<T0, T1>;
            // Null or a different type gives false. Otherwise the Id value and the domain value
            // are each compared by their default comparer.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_property, other._property) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_domain, other._domain);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -1103932438;
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_property);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_domain);
            return __hash;
        }
    }
}
