/*
 * Holds two generic values, fixed when the pair is built and read through Id and Domain, and
 * compares pairs by value so they can key dictionaries or sets. Equals, GetHashCode and ToString
 * all read the same two fields.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class ConfigTableSymbolSite<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger variable windows, so a debugger shows the value through Id instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public ConfigTableSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 Id => activeSession;

        public T1 Domain => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var ConfigTableSymbolSite = value as ConfigTableSymbolSite<T0, T1>;
            // An object of any other type, including another pairing of type arguments, makes the
            // as-cast null and the result false. Otherwise both fields must match under their
            // default comparers.
            return ConfigTableSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, ConfigTableSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, ConfigTableSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Folds a fixed seed and both field hashes together in order, so swapped values
            // usually hash apart. It uses the same default comparers as Equals, so equal pairs
            // hash alike.
            return (((unchecked(1734999787 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // With Id 5 and Domain "x" this gives "{ Id = 5, Domain = x }". Doubled braces print
            // literal braces, and a null field prints as nothing.
            return String.Format(null, "{{ Id = {0}, Domain = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
