using System.Collections.Generic;

namespace AssignerGroups {
    /// <summary>
    ///     The key to be used in a lookup for a <see cref="WindowInvoker{ControlId, FunctionId}"/>. This
    ///     implements consistent semantics for value equality and hash-code generation.
    /// </summary>
    /// <typeparam name="ControlId">
    ///     The key type for the local network control.
    /// </typeparam>
    /// <typeparam name="FunctionId">
    ///     The key type for the network function.
    /// </typeparam>
    internal sealed class ServerOptions<ControlId, FunctionId> {

        /// <summary>
        /// Both fields are readonly so the hash code cannot change while the instance is a
        /// dictionary key.
        /// </summary>
        private readonly ControlId control;
        private readonly FunctionId function;

        public ServerOptions(ControlId control, FunctionId function) {
            this.control = control;
            this.function = function;
        }

        /// <summary>
        ///     The ID of the network control this key is for.
        /// </summary>
        public ControlId controlId => control;

        /// <summary>
        ///     The ID of the network function this key is for.
        /// </summary>
        public FunctionId functionId => function;

        /// <summary>
        /// Uses "as", so only this exact closed generic type compares equal; null or other types
        /// give false. Default comparers allow either ID to be null.
        /// </summary>
        public override bool Equals(object value) {
            ServerOptions<ControlId, FunctionId> other = value as ServerOptions<ControlId, FunctionId>;
            return other != null
                && EqualityComparer<ControlId>.Default.Equals(control, other.control)
                && EqualityComparer<FunctionId>.Default.Equals(function, other.function);
        }

        /// <summary>
        /// Must stay consistent with Equals: equal control and function IDs always give the same
        /// hash.
        /// </summary>
        public override int GetHashCode() {
            // The multiply-and-add steps overflow by design; unchecked keeps them from throwing
            // under checked builds.
            unchecked {
                int hash = 1544339505;
                hash = hash * -1521134295 + EqualityComparer<ControlId>.Default.GetHashCode(control);
                hash = hash * -1521134295 + EqualityComparer<FunctionId>.Default.GetHashCode(function);
                return hash;
            }
        }

        public override string ToString() {
            // Null IDs format as empty text because the null-conditional yields null.
            return string.Format(null, "{{ controlId = {0}, functionId = {1} }}", control?.ToString(), function?.ToString());
        }
    }
}
