/*
 * Immutable pair of a target and a path with value equality, so two instances whose components are
 * equal compare equal and hash alike.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.SerialUpdate;

namespace SerialUpdate
{
    /// <summary>
    /// TargetAndPath<T0,T1>. Strong type returned by an extension method built as part of a link statement
    /// </summary>
    /// <typeparam name="T0">MemoryBlockId</typeparam>
    /// <typeparam name="T1">String</typeparam>
    internal sealed class TargetAndPath<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 targetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 pathValue;

        [DebuggerHidden]
        public TargetAndPath(T0 target, T1 path)
        {
            this.targetValue = target;
            this.pathValue = path;
        }

        public T0 target => targetValue;

        public T1 path => pathValue;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            return value is TargetAndPath<T0, T1> targetAndPath &&
                   EqualityComparer<T0>.Default.Equals(targetValue, targetAndPath.targetValue) &&
                   EqualityComparer<T1>.Default.Equals(pathValue, targetAndPath.pathValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            var hashCode = -1738261152;
            // Combines the hashes of both components by multiplying and adding, consistent with
            // Equals, which compares each component with its default comparer.
            hashCode = (hashCode * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(targetValue);
            return (hashCode * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(pathValue);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literally, giving text such as "{ target = Nios, path = a.bin
            // }".
            return string.Format(null, "{{ target = {0}, path = {1} }}", targetValue, pathValue);
        }
    }
}
