/*
 * Holds a read-only pair of values with value equality, so two instances built from equal members
 * compare equal and produce the same hash code.
 */
using System;
using System.Collections.Generic;

namespace Assigner
{
    /// <summary>
    /// Pairs a control with a function.
    /// </summary>
    internal sealed class AssistantInvoker<T0, T1>
    {
        public AssistantInvoker(T0 control, T1 function)
        {
            this.control = control;
            this.function = function;
        }

        public T0 control { get; }

        public T1 function { get; }

        public override bool Equals(object value)
        {
            // Returns false for null or for any other type, including an invoker with different
            // type arguments; null members count as equal to each other.
            return value is AssistantInvoker<T0, T1> other
                && EqualityComparer<T0>.Default.Equals(control, other.control)
                && EqualityComparer<T1>.Default.Equals(function, other.function);
        }

        public override int GetHashCode()
        {
            // Products and sums wrap on overflow instead of throwing, and a null member adds 0
            // through the default comparer.
            unchecked
            {
                var hash = 1899156865 * -1521134295;
                hash = (hash + EqualityComparer<T0>.Default.GetHashCode(control)) * -1521134295;
                return hash + EqualityComparer<T1>.Default.GetHashCode(function);
            }
        }

        public override string ToString()
        {
            return $"{{ control = {control}, function = {function} }}";
        }
    }
}
