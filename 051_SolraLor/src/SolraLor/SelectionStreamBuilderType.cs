/*
 * Packs a domain value and a signalCarrier value into one immutable object that compares, hashes
 * and prints by content. Equal pairs therefore behave as the same key in hashed collections and in
 * grouping or joining operations.
 */
namespace SolraLor
{
    internal sealed class SelectionStreamBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _domain;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _signalCarrier;

        [System.Diagnostics.DebuggerHidden]
        public SelectionStreamBuilderType(T0 domain, T1 signalCarrier)
        {
            this._domain = domain;
            this._signalCarrier = signalCarrier;
        }

        /// <summary>
        /// The getters return the stored values directly, with no copying or checks.
        /// </summary>
        public T0 domain
        {
            get { return _domain; }
        }

        public T1 signalCarrier
        {
            get { return _signalCarrier; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ domain = ");
            builder.Append(_domain);
            builder.Append(", signalCarrier = ");
            builder.Append(_signalCarrier);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            SelectionStreamBuilderType<T0, T1> other = value as SelectionStreamBuilderType<T0, T1>;
            // Equality fails on null or on another type. Otherwise domain and signalCarrier must
            // each be equal under their default comparer.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_domain, other._domain) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_signalCarrier, other._signalCarrier);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -939623335;
            // For part hashes h0 and h1 and multiplier m = -1521134295, the result is (seed·m +
            // h0)·m + h1, computed with wraparound. Equal parts therefore give equal hashes, as
            // Equals requires.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_domain);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_signalCarrier);
            return __hash;
        }
    }
}
