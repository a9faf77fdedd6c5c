/*
 * Holds two read-only values of caller-chosen types, exposed as Id and Domain. Value equality and
 * a matching hash let instances act as keys in hash-based collections.
 */
namespace SolraLor
{
    internal sealed class ToolboxEventArgsOutlineAttribute<T0, T1>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 lockCache;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 lastLog;

        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        public ToolboxEventArgsOutlineAttribute(T0 lockCache, T1 lastLog)
        {
            this.lockCache = lockCache;
            this.lastLog = lastLog;
        }

        public T0 Id => lockCache;
        public T1 Domain => lastLog;

        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        public override bool Equals(object value)
        {
            // Fails for null and for any other type, including this class with other type
            // arguments. Otherwise both slots must match under the default comparers, which treat
            // two nulls as equal.
            return (value is global::SolraLor.ToolboxEventArgsOutlineAttribute<T0, T1> a)
                &&
                global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(lockCache, a.lockCache)
                &&
                global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(lastLog, a.lastLog);
        }

        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        public override int GetHashCode()
        {
            // Computes (seed × M + h0) × M + h1 with wrapping overflow, where M is the shared
            // multiplier and a null slot hashes to 0. Equal pairs therefore always hash alike.
            return unchecked(((1734999787 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(lockCache)) * -1521134295) + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(lastLog);
        }

        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        public override string ToString()
        {
            // A null slot prints as empty text, so the values 9 and null give { Id = 9, Domain =
            // }.
            return string.Format((global::System.IFormatProvider)null, "{{ Id = {0}, Domain = {1} }}",
                new object[] {
                    lockCache?.ToString(),
                    lastLog?.ToString()
                });
        }
    }
}
