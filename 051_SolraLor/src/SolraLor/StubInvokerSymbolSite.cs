/*
 * Holds an orderedComponentSet and an io value together as one immutable, value-compared pair.
 * Instances with equal fields are equal and hash alike, so they can key sets and dictionaries.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class StubInvokerSymbolSite<T0, T1>
    {
        /// <summary>
        /// Suppressed in debugger displays. orderedComponentSet exposes it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public StubInvokerSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 orderedComponentSet => activeSession;

        public T1 io => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var StubInvokerSymbolSite = value as StubInvokerSymbolSite<T0, T1>;
            // True only for the same generic type with both fields equal under default equality. A
            // null value fails the as-check.
            return StubInvokerSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, StubInvokerSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, StubInvokerSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // A per-type seed is mixed with the two field hashes in order. Fields that are equal
            // under default equality hash alike, keeping the result consistent with Equals.
            return (((unchecked(-268448422 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Example: "{ orderedComponentSet = s, io = r }". The escaped braces print literally,
            // and null slots print empty.
            return String.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
