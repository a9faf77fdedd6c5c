/*
 * Immutable value pair read through groupableDomain and data. Equality and hashing compare both
 * values with their default comparers, so a pair built from equal values equals another and can
 * key a hash-based collection.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class DeploymentFactorySymbolSite<T0, T1>
    {
        /// <summary>
        /// Never shown in debugger variable views, so the value appears only through
        /// groupableDomain.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public DeploymentFactorySymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 groupableDomain => activeSession;

        public T1 data => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var DeploymentFactorySymbolSite = value as DeploymentFactorySymbolSite<T0, T1>;
            // False for null or for any object that is not this exact generic pairing. Otherwise
            // groupableDomain and data are compared in turn, and the second is skipped once the
            // first differs.
            return DeploymentFactorySymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, DeploymentFactorySymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, DeploymentFactorySymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed product is a wrapping constant. Each field hash is added, then multiplied
            // again, so the position of each value changes the result.
            return (((unchecked(-335231645 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // For groupableDomain 3 and data null the text is "{ groupableDomain = 3, data = }".
            // The provider is null, so current culture formatting applies.
            return String.Format(null, "{{ groupableDomain = {0}, data = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
