/*
 * Stores two values fixed at construction and exposes them through the method ca and the property
 * reverseMappedAddress. Equality, hashing and text output are all built from these two fields, so
 * matching inputs give equal, same-hash instances.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    internal sealed class DeploymentManagerSymbolSite<T0, T1>
    {
        /// <summary>
        /// Debugger views hide this field. ca is the only accessor for the first value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public DeploymentManagerSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        [SpecialName]
        public T0 ca() => activeSession;

        public T1 reverseMappedAddress => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var DeploymentManagerSymbolSite = value as DeploymentManagerSymbolSite<T0, T1>;
            // Succeeds only when value is the same closed generic type and both stored values
            // match under EqualityComparer default equality.
            return DeploymentManagerSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, DeploymentManagerSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, DeploymentManagerSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines a per-type seed with both field hashes in a fixed order, matching the
            // fields Equals checks, so equal instances share a hash.
            return (((unchecked(-1605070860 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Prints the first value under a label that differs from its accessor name ca. A null
            // value prints as empty text inside the literal braces.
            return String.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
