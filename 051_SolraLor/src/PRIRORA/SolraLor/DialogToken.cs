/*
 * Pairs a host id with a host as one read-only value; equality and hash use both parts in order.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class DialogToken<THostId, THost> {
        public DialogToken(THostId hostId, THost host) {
            this.registeredHostId=hostId;
            this.snapshottedHost=host;
        }
        public THostId registeredHostId { get; }
        public THost snapshottedHost { get; }
        public override bool Equals(object other) => other is DialogToken<THostId, THost> tuple && EqualityComparer<THostId>.Default.Equals(this.registeredHostId, tuple.registeredHostId) && EqualityComparer<THost>.Default.Equals(this.snapshottedHost, tuple.snapshottedHost);
        /// <summary>
        /// Both parts go through the same default comparers as Equals, so pairs that compare equal
        /// always hash alike, which hashed collections need.
        /// </summary>
        public override int GetHashCode() => (unchecked(-1483453944 * -1521134295) + EqualityComparer<THostId>.Default.GetHashCode(this.registeredHostId)) * -1521134295 + EqualityComparer<THost>.Default.GetHashCode(this.snapshottedHost);
        public override string ToString() => $"{{ registeredHostId = {registeredHostId?.ToString()}, snapshottedHost = {snapshottedHost?.ToString()} }}";
    }
}
