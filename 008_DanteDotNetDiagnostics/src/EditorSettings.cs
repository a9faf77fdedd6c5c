/*
 * Immutable pair of a receive-channel value and a subscription value, with value-based equality,
 * hashing and text.
 */
namespace DanteDotNet.Diagnostics
{
    internal sealed class EditorSettings<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly T0 rxChannelValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly T1 subscriptionValue;
        [System.Diagnostics.DebuggerHidden] public EditorSettings(T0 rxChannel, T1 subscription) { this.rxChannelValue = rxChannel; this.subscriptionValue = subscription; }
        public T0 rxChannel { get { return rxChannelValue; } }
        public T1 subscription { get { return subscriptionValue; } }
        /// <summary>
        /// Returns false for null or for any other type, because the as cast then yields null. Both
        /// fields are compared with their type's default comparer.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override bool Equals(object value) { EditorSettings<T0, T1> other = value as EditorSettings<T0, T1>; return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(rxChannelValue, other.rxChannelValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(subscriptionValue, other.subscriptionValue); }
        /// <summary>
        /// Starts from a fixed seed and, for each field in turn, multiplies by a constant and adds
        /// that field's hash. A null field contributes zero through the default comparer.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override int GetHashCode() { return (unchecked(-1538211788 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(rxChannelValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(subscriptionValue); }
        /// <summary>
        /// A null field prints as empty text, e.g. "{ rxChannel = 3, subscription =  }".
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override string ToString() { return string.Format(null, "{{ rxChannel = {0}, subscription = {1} }}", new object[] { rxChannelValue?.ToString(), subscriptionValue?.ToString() }); }
    }
}
