/*
 * Ties a component value to a formatLabel value as one read-only object with content-based
 * equality, hashing and text. Two separately built instances holding equal parts are
 * interchangeable as keys and in set operations.
 */
namespace SolraLor
{
    internal sealed class ToolboxLayoutBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _component;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _formatLabel;

        /// <summary>
        /// The arguments are stored as given, with no null checks. The other members handle null
        /// parts without throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public ToolboxLayoutBuilderType(T0 component, T1 formatLabel)
        {
            this._component = component;
            this._formatLabel = formatLabel;
        }

        public T0 component
        {
            get { return _component; }
        }

        public T1 formatLabel
        {
            get { return _formatLabel; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ component = ");
            builder.Append(_component);
            builder.Append(", formatLabel = ");
            builder.Append(_formatLabel);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ToolboxLayoutBuilderType<T0, T1> other = value as ToolboxLayoutBuilderType<T0, T1>;
            // The as-cast rejects null and other types. component is compared first, and
            // formatLabel is compared only if component matched.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_component, other._component) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_formatLabel, other._formatLabel);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -753805699;
            // The hash folds in component and then formatLabel, using the multiplier -1521134295
            // and wrapping on overflow. A null part adds 0.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_component);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_formatLabel);
            return __hash;
        }
    }
}
