/*
 * Immutable pairing of a groupable domain with a data value, treated as one value: equality, hash
 * and text all depend on both members.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class IconLayoutActivityQueue<TGroupableDomain, TData>
    {
        public IconLayoutActivityQueue(TGroupableDomain queryHeader, TData currentKeywords)
        {
            this.groupableDomain = queryHeader;
            this.data = currentKeywords;
        }

        public TGroupableDomain groupableDomain { get; }
        public TData data { get; }

        public override bool Equals(object value)
        {
            // Compares groupableDomain first and skips data when that already differs; null or
            // other types yield false.
            return value is IconLayoutActivityQueue<TGroupableDomain, TData> a &&
                   EqualityComparer<TGroupableDomain>.Default.Equals(this.groupableDomain, a.groupableDomain) &&
                   EqualityComparer<TData>.Default.Equals(this.data, a.data);
        }

        public override int GetHashCode()
        {
            // Combines the two member hashes with a fixed seed and multiplier; nulls count as 0.
            return (unchecked(-335231645 * -1521134295 + EqualityComparer<TGroupableDomain>.Default.GetHashCode(this.groupableDomain)) * -1521134295) + EqualityComparer<TData>.Default.GetHashCode(this.data);
        }

        public override string ToString()
        {
            // Doubled braces in the format are escapes for literal braces.
            return string.Format(null, "{{ groupableDomain = {0}, data = {1} }}", new object[] { (this.groupableDomain != null) ? this.groupableDomain.ToString() : null, (this.data != null) ? this.data.ToString() : null });
        }
    }
}
