/*
 * Pairs a window value, exposed as domain, with an item, exposed as index, as one immutable key
 * compared and hashed by both parts.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class StoreTable<TWindow, TData> {
        public StoreTable(TWindow window, TData item) {
            this.domain=window;
            this.index=item;
        }
        public TWindow domain { get; }
        public TData index { get; }
        public override bool Equals(object other) => other is StoreTable<TWindow, TData> tuple && EqualityComparer<TWindow>.Default.Equals(this.domain, tuple.domain) && EqualityComparer<TData>.Default.Equals(this.index, tuple.index);
        public override int GetHashCode() => (unchecked(260662638 * -1521134295) + EqualityComparer<TWindow>.Default.GetHashCode(this.domain)) * -1521134295 + EqualityComparer<TData>.Default.GetHashCode(this.index);
        /// <summary>
        /// Null parts print as nothing, so a pair with a null item shows "index =" followed by no
        /// value.
        /// </summary>
        public override string ToString() => $"{{ domain = {domain?.ToString()}, index = {index?.ToString()} }}";
    }
}
