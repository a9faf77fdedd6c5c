/*
 * Fixed pair of values read through sequenceNumber and isValid, compared by value. The constructor
 * sets both fields once; Equals, GetHashCode and ToString read only those fields, keeping the
 * three consistent.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class PartitionSetSymbolSite<T0, T1>
    {
        /// <summary>
        /// Kept out of debugger variable views. sequenceNumber exposes it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public PartitionSetSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 sequenceNumber => activeSession;

        public T1 isValid => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var PartitionSetSymbolSite = value as PartitionSetSymbolSite<T0, T1>;
            // Non-null only when value is exactly this generic type. Then sequenceNumber and
            // isValid must both match by default equality.
            return PartitionSetSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, PartitionSetSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, PartitionSetSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a per-type seed, then adds and scales each field hash in turn, so equal
            // pairs collide and swapped fields usually do not.
            return (((unchecked(355390036 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // With sequenceNumber 7 and isValid True this yields "{ sequenceNumber = 7, isValid =
            // True }". Null values print as nothing.
            return String.Format(null, "{{ sequenceNumber = {0}, isValid = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
