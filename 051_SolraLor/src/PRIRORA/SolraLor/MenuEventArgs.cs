/*
 * Holds a component-set designer and a format as one read-only pair, compared and hashed by both
 * parts, for use as a key or grouping value.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class MenuEventArgs<TComponentSetDesigner, TFormat> {
        public MenuEventArgs(TComponentSetDesigner setDesigner, TFormat format) {
            this.component=setDesigner;
            this.formatLabel=format;
        }
        public TComponentSetDesigner component { get; }
        public TFormat formatLabel { get; }
        public override bool Equals(object other) => other is MenuEventArgs<TComponentSetDesigner, TFormat> tuple && EqualityComparer<TComponentSetDesigner>.Default.Equals(this.component, tuple.component) && EqualityComparer<TFormat>.Default.Equals(this.formatLabel, tuple.formatLabel);
        public override int GetHashCode() => (unchecked(-1311562358 * -1521134295) + EqualityComparer<TComponentSetDesigner>.Default.GetHashCode(this.component)) * -1521134295 + EqualityComparer<TFormat>.Default.GetHashCode(this.formatLabel);
        /// <summary>
        /// Null parts print as empty text, e.g. a null format gives "{ component = X, formatLabel =
        /// }".
        /// </summary>
        public override string ToString() => $"{{ component = {component?.ToString()}, formatLabel = {formatLabel?.ToString()} }}";
    }
}
