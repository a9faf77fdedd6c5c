/*
 * Immutable pair of a component and a format label with value semantics: Equals, GetHashCode and
 * ToString each use both members, in that order.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class AddinContextActivityQueue<TComponent, TFormatLabel>
    {
        public AddinContextActivityQueue(TComponent queryHeader, TFormatLabel currentKeywords)
        {
            this.component = queryHeader;
            this.formatLabel = currentKeywords;
        }

        public TComponent component { get; }
        public TFormatLabel formatLabel { get; }

        public override bool Equals(object value)
        {
            // Matches only the same closed generic type; each member is checked with
            // EqualityComparer<T>.Default, which treats two nulls as equal.
            return value is AddinContextActivityQueue<TComponent, TFormatLabel> a &&
                   EqualityComparer<TComponent>.Default.Equals(this.component, a.component) &&
                   EqualityComparer<TFormatLabel>.Default.Equals(this.formatLabel, a.formatLabel);
        }

        public override int GetHashCode()
        {
            // Yields (seed·c + h1)·c + h2 with c = -1521134295, so equal pairs always share a
            // hash.
            return (unchecked(-1311562358 * -1521134295 + EqualityComparer<TComponent>.Default.GetHashCode(this.component)) * -1521134295) + EqualityComparer<TFormatLabel>.Default.GetHashCode(this.formatLabel);
        }

        public override string ToString()
        {
            // Doubled braces print as single braces; a null member leaves its slot empty.
            return string.Format(null, "{{ component = {0}, formatLabel = {1} }}", new object[] { (this.component != null) ? this.component.ToString() : null, (this.formatLabel != null) ? this.formatLabel.ToString() : null });
        }
    }
}
