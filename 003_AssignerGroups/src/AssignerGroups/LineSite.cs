/*
 * Pairs a value exposed as controlId with one exposed as functionId in an immutable object that is
 * compared, hashed and printed by those two values. Pairs with equal contents therefore match as
 * dictionary keys or set members.
 */
using System;

namespace AssignerGroups
{
    internal sealed class LineSite<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 parentTimer;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 categoryMap;

        [System.Diagnostics.DebuggerHidden]
        public LineSite(T0 parentTimer, T1 categoryMap)
        {
            this.parentTimer = parentTimer;
            this.categoryMap = categoryMap;
        }

        public T0 controlId
        {
            get
            {
                return this.parentTimer;
            }
        }

        public T1 functionId
        {
            get
            {
                return this.categoryMap;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            AssignerGroups.LineSite<T0, T1> registeredObject;
            // Null or an object of another type fails the as-cast and is unequal. Otherwise each
            // slot is compared with its type's default comparer, which also handles null values.
            return (registeredObject = value as AssignerGroups.LineSite<T0, T1>)!= null
                && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.parentTimer, registeredObject.parentTimer)
                && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.categoryMap, registeredObject.categoryMap);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines as (seed × m + hash of the controlId value) × m + hash of the functionId
            // value, so equal pairs always get equal hash codes.
            return (unchecked(1544339505 * -1521134295)
                 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.parentTimer)) * -1521134295
                 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.categoryMap)
                 ;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // With a null format provider the current culture formats the values. Stored values 5
            // and 7 yield "{ controlId = 5, functionId = 7 }", since the doubled braces are
            // escapes.
            return string.Format((System.IFormatProvider)null
                , "{{ controlId = {0}, functionId = {1} }}"
                , this.parentTimer
                , this.categoryMap
                );
        }
    }
}
