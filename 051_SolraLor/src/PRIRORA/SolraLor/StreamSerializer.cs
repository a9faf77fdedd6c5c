/*
 * Pairs a window value, exposed as domain, with a signal value as one immutable pair with value
 * equality, hashing and text over both parts.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class StreamSerializer<TWindow, TSignal> {
        public StreamSerializer(TWindow window, TSignal signal) {
            this.domain=window;
            this.signalCarrier=signal;
        }
        public TWindow domain { get; }
        public TSignal signalCarrier { get; }
        public override bool Equals(object other) => other is StreamSerializer<TWindow, TSignal> tuple && EqualityComparer<TWindow>.Default.Equals(this.domain, tuple.domain) && EqualityComparer<TSignal>.Default.Equals(this.signalCarrier, tuple.signalCarrier);
        /// <summary>
        /// The hash changes whenever either part's own hash changes, so a part must not be mutated
        /// while the pair sits in a hashed collection.
        /// </summary>
        public override int GetHashCode() => (unchecked(-306684258 * -1521134295) + EqualityComparer<TWindow>.Default.GetHashCode(this.domain)) * -1521134295 + EqualityComparer<TSignal>.Default.GetHashCode(this.signalCarrier);
        public override string ToString() => $"{{ domain = {domain?.ToString()}, signalCarrier = {signalCarrier?.ToString()} }}";
    }
}
