/*
 * Pairs a first value with a reverse-mapped address as one immutable value with equality and
 * hashing over both parts.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class QueueFactory<TGraphStructure, TLineregion> {
        public QueueFactory(TGraphStructure transparentIdentifier, TLineregion reverseMappedAddress) {
            this.transparentIdentifier=transparentIdentifier;
            this.reverseMappedAddress=reverseMappedAddress;
        }
        public TGraphStructure transparentIdentifier { get; }
        public TLineregion reverseMappedAddress { get; }
        /// <summary>
        /// A null argument or an object of another type yields false, while null parts on both
        /// sides compare equal.
        /// </summary>
        public override bool Equals(object other) => other is QueueFactory<TGraphStructure, TLineregion> tuple && EqualityComparer<TGraphStructure>.Default.Equals(this.transparentIdentifier, tuple.transparentIdentifier) && EqualityComparer<TLineregion>.Default.Equals(this.reverseMappedAddress, tuple.reverseMappedAddress);
        public override int GetHashCode() => (unchecked(-1605070860 * -1521134295) + EqualityComparer<TGraphStructure>.Default.GetHashCode(this.transparentIdentifier)) * -1521134295 + EqualityComparer<TLineregion>.Default.GetHashCode(this.reverseMappedAddress);
        /// <summary>
        /// The text labels the first part with a fixed name unlike its property name, so logs show
        /// that label rather than transparentIdentifier.
        /// </summary>
        public override string ToString() => $"{{ <>h__TransparentIdentifier0 = {transparentIdentifier?.ToString()}, reverseMappedAddress = {reverseMappedAddress?.ToString()} }}";
    }
}
