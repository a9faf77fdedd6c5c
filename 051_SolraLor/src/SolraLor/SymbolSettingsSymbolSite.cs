/*
 * Fixed pair of groupingId and groupable compared by value. The two fields are assigned only in
 * the constructor, and Equals, GetHashCode and ToString all derive from them, so equal instances
 * can stand in for each other as keys.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class SymbolSettingsSymbolSite<T0, T1>
    {
        /// <summary>
        /// Not shown in debugger variable views. groupingId reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public SymbolSettingsSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 groupingId => activeSession;

        public T1 groupable => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var SymbolSettingsSymbolSite = value as SymbolSettingsSymbolSite<T0, T1>;
            // The as-cast rejects unrelated types. Both groupingId and groupable must then be
            // equal under the default comparers of their types.
            return SymbolSettingsSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, SymbolSettingsSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, SymbolSettingsSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines a per-type seed, then the groupingId hash, then the groupable hash.
            // Changing either value or their order usually changes the hash.
            return (((unchecked(-1944608649 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // For groupingId 4 and a null groupable this prints "{ groupingId = 4, groupable = }".
            return String.Format(null, "{{ groupingId = {0}, groupable = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
