/*
 * Couples an orderedComponentSet with an io value in one read-only object; equality, hash and
 * printed form each use both, so it can key a dictionary or set.
 */
namespace PRIRORA.SolraLor
{
    sealed class EmulatorQueuePaneEditor<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [System.Diagnostics.DebuggerHidden]
        public EmulatorQueuePaneEditor(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 orderedComponentSet
        {
            get
            {
                return first;
            }
        }

        public T1 io
        {
            get
            {
                return second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var anonymousType = value as EmulatorQueuePaneEditor<T0, T1>;
            return anonymousType != null
                && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, anonymousType.first)
                && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, anonymousType.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Pairs with equal parts hash the same; the first part is multiplied by -1521134295
            // once more than the second, so position affects the result.
            return (unchecked(-268448422 * -1521134295 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first))) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Each value is converted with its own ToString before formatting, and a null value
            // leaves its slot blank, as in { orderedComponentSet = , io = x }.
            return string.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[] { first != null ? first.ToString() : null, second != null ? second.ToString() : null });
        }
    }
}
