/*
 * Immutable two-value pair compared by the contents of both members rather than by reference, so
 * it can serve as a dictionary or set key.
 */
using System;
using System.Collections.Generic;

namespace Assigner
{
    /// <summary>
    /// Pairs a control with a function.
    /// </summary>
    internal sealed class BookmarkInvoker<T0, T1>
    {
        public BookmarkInvoker(T0 ctrl, T1 fn)
        {
            this.ctrl = ctrl;
            this.fn = fn;
        }

        public T0 ctrl { get; }

        public T1 fn { get; }

        public override bool Equals(object value)
        {
            // Both members go through their type's default comparer, so null equals null, and a
            // null or foreign value argument yields false.
            return value is BookmarkInvoker<T0, T1> other
                && EqualityComparer<T0>.Default.Equals(ctrl, other.ctrl)
                && EqualityComparer<T1>.Default.Equals(fn, other.fn);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from a fixed seed that differs from AssistantInvoker's; unchecked lets
                // the products wrap instead of throwing.
                var hash = -881103925 * -1521134295;
                hash = (hash + EqualityComparer<T0>.Default.GetHashCode(ctrl)) * -1521134295;
                return hash + EqualityComparer<T1>.Default.GetHashCode(fn);
            }
        }

        public override string ToString()
        {
            return $"{{ ctrl = {ctrl}, fn = {fn} }}";
        }
    }
}
