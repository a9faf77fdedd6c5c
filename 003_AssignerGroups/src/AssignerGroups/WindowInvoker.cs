using System.Collections.Generic;

namespace AssignerGroups {
    /// <typeparam name="TControlGroup">
    ///     The control identification in the containing group this instance is connected to.
    /// </typeparam>
    /// <typeparam name="TFunctionGroup">
    ///     The function identification in the containing group this instance is connected to.
    /// </typeparam>
    internal sealed class WindowInvoker<TControlGroup, TFunctionGroup> {

        private readonly TControlGroup controlGroup;
        private readonly TFunctionGroup functionGroup;

        public WindowInvoker(TControlGroup controlGroup, TFunctionGroup functionGroup) {
            this.controlGroup = controlGroup;
            this.functionGroup = functionGroup;
        }

        /// <summary>
        ///     The control identification in the containing group this instance is connected to.
        /// </summary>
        public TControlGroup containedControlGroup => controlGroup;

        /// <summary>
        ///     The function identification in the containing group this instance is connected to.
        /// </summary>
        public TFunctionGroup containedFunctionGroup => functionGroup;

        /// <summary>
        /// Equality is by value over both group IDs, so two separately built instances find the
        /// same lookup entry.
        /// </summary>
        public override bool Equals(object value) {
            WindowInvoker<TControlGroup, TFunctionGroup> other = value as WindowInvoker<TControlGroup, TFunctionGroup>;
            return other != null
                && EqualityComparer<TControlGroup>.Default.Equals(controlGroup, other.controlGroup)
                && EqualityComparer<TFunctionGroup>.Default.Equals(functionGroup, other.functionGroup);
        }

        /// <summary>
        /// Same scheme as the other key type with a different seed; wrapping overflow is expected
        /// and ignored.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int hash = -784656359;
                hash = hash * -1521134295 + EqualityComparer<TControlGroup>.Default.GetHashCode(controlGroup);
                hash = hash * -1521134295 + EqualityComparer<TFunctionGroup>.Default.GetHashCode(functionGroup);
                return hash;
            }
        }

        /// <summary>
        /// The doubled braces are format escapes that print literal braces around the two values.
        /// </summary>
        public override string ToString() {
            return string.Format(null, "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}", controlGroup?.ToString(), functionGroup?.ToString());
        }
    }
}
