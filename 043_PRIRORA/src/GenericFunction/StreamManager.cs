/*
 * Pairs two values fixed at construction with value-based equality, so pairs with equal components
 * compare equal and hash alike; debugger views show only the left and right properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
namespace GenericFunction
{
    internal sealed class StreamManager<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 leftValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 rightValue;

        public T0 left => leftValue;
        public T1 right => rightValue;

        [DebuggerHidden]
        public StreamManager(T0 leftValue, T1 rightValue)
        {
            this.leftValue = leftValue;
            this.rightValue = rightValue;
        }

        /// <summary>
        /// Only another pair with the same type arguments can match, each component compared by its
        /// type's default comparer; null gives false.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value) =>
            value is StreamManager<T0, T1> sm &&
            EqualityComparer<T0>.Default.Equals(leftValue, sm.leftValue) &&
            EqualityComparer<T1>.Default.Equals(rightValue, sm.rightValue);

        /// <summary>
        /// Folds both component hashes in by multiply-and-add, so order matters and swapping the
        /// values usually changes the result.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() =>
            (unchecked(-674265753 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(leftValue)) *
            -1521134295 + EqualityComparer<T1>.Default.GetHashCode(rightValue);

        [DebuggerHidden]
        public override string ToString() => $"{{ left = {leftValue}, right = {rightValue} }}";
    }
}
