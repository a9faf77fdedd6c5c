/*
 * Immutable two-value pair exposed as pair and mappedAddress, with value-based equality. Two
 * instances built from equal values compare equal and hash the same, so they behave as one key in
 * dictionaries and sets.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class EmulatorEditorSymbolSite<T0, T1>
    {
        /// <summary>
        /// Not browsable in the debugger. The pair property shows the value instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public EmulatorEditorSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 pair => activeSession;

        public T1 mappedAddress => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var EmulatorEditorSymbolSite = value as EmulatorEditorSymbolSite<T0, T1>;
            // The as-cast rejects other types and other type arguments. After that, both fields
            // must be equal by their default comparers for true.
            return EmulatorEditorSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, EmulatorEditorSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, EmulatorEditorSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed, the first field hash and the second field hash are mixed in that order, so
            // the order of the two values matters to the result.
            return (((unchecked(-1041083611 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Renders like "{ pair = a, mappedAddress = b }". A null value leaves its slot empty
            // rather than throwing.
            return String.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
