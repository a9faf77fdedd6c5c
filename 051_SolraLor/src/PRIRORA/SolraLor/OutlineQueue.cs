/*
 * Keeps a value and an address as one read-only pair, compared by both parts, so equal pairs
 * collapse together in sets and lookups.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class OutlineQueue<TGraphStructure, TLineregion> {
        public OutlineQueue(TGraphStructure pair, TLineregion address) {
            this.pair=pair;
            this.mappedAddress=address;
        }
        public TGraphStructure pair { get; }
        public TLineregion mappedAddress { get; }
        /// <summary>
        /// The type pattern fails for any other class or other generic arguments, so such objects
        /// are never equal to this one.
        /// </summary>
        public override bool Equals(object other) => other is OutlineQueue<TGraphStructure, TLineregion> tuple && EqualityComparer<TGraphStructure>.Default.Equals(this.pair, tuple.pair) && EqualityComparer<TLineregion>.Default.Equals(this.mappedAddress, tuple.mappedAddress);
        public override int GetHashCode() => (unchecked(-1041083611 * -1521134295) + EqualityComparer<TGraphStructure>.Default.GetHashCode(this.pair)) * -1521134295 + EqualityComparer<TLineregion>.Default.GetHashCode(this.mappedAddress);
        public override string ToString() => $"{{ pair = {pair?.ToString()}, mappedAddress = {mappedAddress?.ToString()} }}";
    }
}
