/*
 * Immutable pair of a groupable-domain value, exposed as transparentIdentifier0, and a reverse
 * mapped address, with equality, hashing and text based on both.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class NetworkTypeActivityQueue<TGroupableDomain, TReverseMappedAddress>
    {
        public NetworkTypeActivityQueue(TGroupableDomain queryHeader, TReverseMappedAddress currentKeywords)
        {
            this.transparentIdentifier0 = queryHeader;
            this.reverseMappedAddress = currentKeywords;
        }

        public TGroupableDomain transparentIdentifier0 { get; }
        public TReverseMappedAddress reverseMappedAddress { get; }

        public override bool Equals(object value)
        {
            // Matches only the same closed generic type with both members equal under default
            // comparers; null returns false.
            return value is NetworkTypeActivityQueue<TGroupableDomain, TReverseMappedAddress> a &&
                   EqualityComparer<TGroupableDomain>.Default.Equals(this.transparentIdentifier0, a.transparentIdentifier0) &&
                   EqualityComparer<TReverseMappedAddress>.Default.Equals(this.reverseMappedAddress, a.reverseMappedAddress);
        }

        public override int GetHashCode()
        {
            // Hash is (seed·c + h1)·c + h2 with c = -1521134295; null members give 0, so equal
            // pairs hash equally.
            return (unchecked(-1605070860 * -1521134295 + EqualityComparer<TGroupableDomain>.Default.GetHashCode(this.transparentIdentifier0)) * -1521134295) + EqualityComparer<TReverseMappedAddress>.Default.GetHashCode(this.reverseMappedAddress);
        }

        public override string ToString()
        {
            // The first slot is labelled with the literal text in the format string rather than
            // the property name, e.g. "{ <>h__TransparentIdentifier0 = x, reverseMappedAddress = y
            // }".
            return string.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[] { (this.transparentIdentifier0 != null) ? this.transparentIdentifier0.ToString() : null, (this.reverseMappedAddress != null) ? this.reverseMappedAddress.ToString() : null });
        }
    }
}
