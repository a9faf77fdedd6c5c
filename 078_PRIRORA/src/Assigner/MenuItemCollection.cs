/*
 * Holds an immutable pair of values, read through control and function, and compares and hashes by
 * content. Two pairs with equal members are therefore equal and have the same hash code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace PRIRORA.Assigner
{
    // Recommended way to create anonymous tuple type with named members.
    internal sealed class MenuItemCollection<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 item2;

        [DebuggerHidden]
        public MenuItemCollection(T0 item1, T1 item2) {
            this.item1 = item1;
            this.item2 = item2;
        }

        public T0 control {
            get { return item1; }
        }

        public T1 function {
            get { return item2; }
        }


        [DebuggerHidden]
        public override String ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("{ control = ");
            sb.Append(item1);
            sb.Append(", function = ");
            sb.Append(item2);
            sb.Append(" }");
            return sb.ToString();
        }

        [DebuggerHidden]
        public override bool Equals(Object value) {
            // A null argument, or a pair with other type arguments, fails the as-cast and gives
            // false; members are compared with the default comparer, so two null members count as
            // equal.
            MenuItemCollection<T0, T1> that = value as MenuItemCollection<T0, T1>;
            return that != null && EqualityComparer<T0>.Default.Equals(item1, that.item1)
                && EqualityComparer<T1>.Default.Equals(item2, that.item2);
        }

        [DebuggerHidden]
        public override int GetHashCode() {
            // Folds each member's hash into a running value, first member before second, so equal
            // pairs hash alike; a null member adds 0 from the default comparer.
            int hash = 863651479;
            hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(item1);
            hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(item2);
            return hash;
        }
    }
}
