/*
 * Immutable generic pair of a control value and a function value, with value-based equality,
 * hashing and a readable string form, so instances can serve as dictionary keys or set members.
 */
using System;
using System.Collections.Generic;

namespace AssignerGroups
{
    /// <summary>
    /// Each item of this list contain a <see cref="PRIRORA.AssignerLib.NetworkControlId"/> and a <see cref="PRIRORA.NetworkTypes.NetworkFunctionId"/>
    /// </summary>
    internal sealed class MenuItemList<T0, T1>
    {
        private readonly T0 controlIds;
        private readonly T1 functionIds;

        public MenuItemList(T0 controlIds, T1 functionIds)
        {
            this.controlIds = controlIds;
            this.functionIds = functionIds;
        }

        public T0 controlId { get => controlIds; }
        public T1 functionId { get => functionIds; }

        /// <summary>
        /// Equal only to an instance of the same closed generic type whose two components are equal
        /// by the default comparer; two null components count as equal.
        /// </summary>
        public override bool Equals(object value)
        {
            MenuItemList<T0, T1> other = value as MenuItemList<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(controlIds, other.controlIds)
                && EqualityComparer<T1>.Default.Equals(functionIds, other.functionIds);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap on overflow instead of throwing; because the
            // first component's hash is multiplied again, swapping the components usually changes
            // the result.
            unchecked
            {
                int hash = 1544339505;
                hash = hash * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(controlIds);
                hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(functionIds);
                return hash;
            }
        }

        public override string ToString()
        {
            // Null components print as empty text; the doubled braces produce literal braces,
            // giving "{ controlId = a, functionId = b }".
            return string.Format((IFormatProvider)null, "{{ controlId = {0}, functionId = {1} }}", controlIds?.ToString(), functionIds?.ToString());
        }
    }
}
