/*
 * Holds an immutable pair of values that compares by content: Equals and GetHashCode both run each
 * item through its type's default equality comparer, so two pairs with equal items act as the same
 * dictionary or set key.
 */
using System;
using System.Collections.Generic;

namespace Assigner
{
    sealed class BookmarkTable<T0, T1>
    {
        readonly T0 controlValue;
        readonly T1 functionValue;

        public BookmarkTable(T0 control, T1 function)
        {
            this.controlValue = control;
            this.functionValue = function;
        }

        public T0 control
        {
            get { return controlValue; }
        }

        public T1 function
        {
            get { return functionValue; }
        }

        public override bool Equals(Object value)
        {
            // Null, other types, and pairs with different type arguments all fail the as-cast,
            // leave e null and compare unequal.
            BookmarkTable<T0, T1> e = value as BookmarkTable<T0, T1>;
            return e != null &&
                   EqualityComparer<T0>.Default.Equals(controlValue, e.controlValue) &&
                   EqualityComparer<T1>.Default.Equals(functionValue, e.functionValue);
        }

        public override int GetHashCode()
        {
            // The unchecked block is needed because the constant seed product overflows int and
            // would otherwise fail to compile.
            return (unchecked(1899156865 * -1521134295) +
                    EqualityComparer<T0>.Default.GetHashCode(controlValue)) * -1521134295 +
                    EqualityComparer<T1>.Default.GetHashCode(functionValue);
        }

        public override string ToString()
        {
            return $"{{ control = {controlValue}, function = {functionValue} }}";
        }
    }
}
