/*
 * Immutable pair of a domain and a signal carrier whose equality, hash and text all come from both
 * members, so equal pairs behave as one key.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class ActivityContextActivityQueue<TDomain, TSignalCarrier>
    {
        public ActivityContextActivityQueue(TDomain queryHeader, TSignalCarrier currentKeywords)
        {
            this.domain = queryHeader;
            this.signalCarrier = currentKeywords;
        }

        public TDomain domain { get; }
        public TSignalCarrier signalCarrier { get; }

        public override bool Equals(object value)
        {
            // False for null or any other type; members compare by their default comparers, so two
            // nulls match.
            return value is ActivityContextActivityQueue<TDomain, TSignalCarrier> a &&
                   EqualityComparer<TDomain>.Default.Equals(this.domain, a.domain) &&
                   EqualityComparer<TSignalCarrier>.Default.Equals(this.signalCarrier, a.signalCarrier);
        }

        public override int GetHashCode()
        {
            // Mixes a fixed seed with each member hash in turn; null members hash to 0.
            return (unchecked(-306684258 * -1521134295 + EqualityComparer<TDomain>.Default.GetHashCode(this.domain)) * -1521134295) + EqualityComparer<TSignalCarrier>.Default.GetHashCode(this.signalCarrier);
        }

        public override string ToString()
        {
            // Null members print as empty text, e.g. "{ domain = 5, signalCarrier =  }".
            return string.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", new object[] { (this.domain != null) ? this.domain.ToString() : null, (this.signalCarrier != null) ? this.signalCarrier.ToString() : null });
        }
    }
}
