/*
 * Holds two values of any types as an immutable pair with value semantics. Two instances are equal
 * exactly when both stored values are equal by their types' default comparers. The hash code is
 * built from the same two values, so equal pairs hash alike, and the text form names both values.
 */
using System;

namespace AssignerGroups
{
    internal sealed class ActionLoader<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 parentTimer;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 categoryMap;

        [System.Diagnostics.DebuggerHidden]
        public ActionLoader(T0 parentTimer, T1 categoryMap)
        {
            this.parentTimer = parentTimer;
            this.categoryMap = categoryMap;
        }

        public T0 containedControlGroup
        {
            get
            {
                return this.parentTimer;
            }
        }

        public T1 containedFunctionGroup
        {
            get
            {
                return this.categoryMap;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            AssignerGroups.ActionLoader<T0, T1> registeredObject;
            // Null or an object of any other type fails the as-cast and compares unequal. Each
            // slot is then compared with its type's default comparer, which accepts null, so two
            // pairs holding null in the same slot are equal.
            return (registeredObject = value as AssignerGroups.ActionLoader<T0, T1>)!= null
                && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.parentTimer, registeredObject.parentTimer)
                && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.categoryMap, registeredObject.categoryMap);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes the values as (seed × m + hash of first) × m + hash of second, so swapping the
            // two values usually changes the result.
            return (unchecked(-784656359 * -1521134295)
                 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.parentTimer)) * -1521134295
                 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.categoryMap)
                 ;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print as literal braces; stored values 1 and "a" give "{
            // containedControlGroup = 1, containedFunctionGroup = a }".
            return string.Format((System.IFormatProvider)null
                , "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}"
                , this.parentTimer
                , this.categoryMap
                );
        }
    }
}
