/*
 * Immutable generic holder that pairs a control group with a function group and compares, hashes
 * and prints by both contained values, so that equal pairings collapse to one key in hashed
 * collections.
 */
using System;
using System.Collections.Generic;

namespace AssignerGroups
{
    /// <summary>
    /// Each item of this list contain a <see cref="PRIRORA.AssignerLib.AssignerControl"/> and a <see cref="PRIRORA.AssignerLib.FunctionControl"/>
    /// </summary>
    internal sealed class MenuItemResolver<T0, T1>
    {
        private readonly T0 controlGroup;
        private readonly T1 functionGroup;

        public MenuItemResolver(T0 controlGroup, T1 functionGroup)
        {
            this.controlGroup = controlGroup;
            this.functionGroup = functionGroup;
        }

        public T0 containedControlGroup { get => controlGroup; }
        public T1 containedFunctionGroup { get => functionGroup; }

        /// <summary>
        /// A null argument, or an object of another type, makes the as-cast yield null and the
        /// result false.
        /// </summary>
        public override bool Equals(object value)
        {
            MenuItemResolver<T0, T1> other = value as MenuItemResolver<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(controlGroup, other.controlGroup)
                && EqualityComparer<T1>.Default.Equals(functionGroup, other.functionGroup);
        }

        public override int GetHashCode()
        {
            // The two component hashes are folded into the seed in a fixed order with wrapping
            // arithmetic, so instances that are equal under Equals always hash alike.
            unchecked
            {
                int hash = -784656359;
                hash = hash * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(controlGroup);
                hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(functionGroup);
                return hash;
            }
        }

        public override string ToString()
        {
            // With a null function group the output reads "{ containedControlGroup = g,
            // containedFunctionGroup =  }".
            return string.Format((IFormatProvider)null, "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}", controlGroup?.ToString(), functionGroup?.ToString());
        }
    }
}
