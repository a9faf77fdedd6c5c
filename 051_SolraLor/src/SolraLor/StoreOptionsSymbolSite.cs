/*
 * Immutable pair of a component and a formatLabel with value semantics. Both values are set once;
 * equality, hashing and display read only those two fields, so equal inputs give interchangeable
 * keys.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class StoreOptionsSymbolSite<T0, T1>
    {
        /// <summary>
        /// Hidden in debugger views and read through component.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public StoreOptionsSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 component => activeSession;

        public T1 formatLabel => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var StoreOptionsSymbolSite = value as StoreOptionsSymbolSite<T0, T1>;
            // Other types or type arguments give false through the as-cast. Otherwise component
            // and formatLabel must both match by their default comparers.
            return StoreOptionsSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, StoreOptionsSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, StoreOptionsSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Hashes component first and formatLabel second behind a per-type seed, the same
            // fields Equals compares, so equal pairs hash the same.
            return (((unchecked(-1311562358 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Gives text such as "{ component = c, formatLabel = Label }". Each null value becomes
            // empty text.
            return String.Format(null, "{{ component = {0}, formatLabel = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
