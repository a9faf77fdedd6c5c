/*
 * Two-value immutable pair read as domain and signalCarrier. It defines equality and hashing over
 * both values so it can work as a composite lookup key, and its ToString names each value.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class EmulatorTokenSymbolSite<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger views. The value is read through domain.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public EmulatorTokenSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 domain => activeSession;

        public T1 signalCarrier => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var EmulatorTokenSymbolSite = value as EmulatorTokenSymbolSite<T0, T1>;
            // Returns false for null, for foreign types, and for pairs whose domain or
            // signalCarrier differs under default equality. The second comparison runs only if the
            // first matched.
            return EmulatorTokenSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, EmulatorTokenSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, EmulatorTokenSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Both field hashes enter in a fixed order behind a per-type seed, and the constant
            // seed product wraps under unchecked. This mirrors Equals so equal pairs hash alike.
            return (((unchecked(-306684258 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Example output: "{ domain = d1, signalCarrier = 2 }". Null fields are passed as null
            // and format as empty text.
            return String.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
