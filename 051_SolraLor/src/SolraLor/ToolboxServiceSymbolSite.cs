/*
 * Pair of a groupingId and a domain that is fixed at construction and compared by value. Equal
 * pairs compare equal and hash alike, and ToString names both parts.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class ToolboxServiceSymbolSite<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger browsing. groupingId returns it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public ToolboxServiceSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 groupingId => activeSession;

        public T1 domain => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var ToolboxServiceSymbolSite = value as ToolboxServiceSymbolSite<T0, T1>;
            // Non-matching types fail the as-cast. A match then requires groupingId and domain
            // both equal by default equality, checked in that order.
            return ToolboxServiceSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, ToolboxServiceSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, ToolboxServiceSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // A per-type seed is folded with both field hashes in the same field order Equals
            // uses, so equal pairs share a hash.
            return (((unchecked(-479543836 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Prints "{ groupingId = g, domain = d }" with nulls shown as empty text.
            return String.Format(null, "{{ groupingId = {0}, domain = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
