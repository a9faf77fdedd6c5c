/*
 * Immutable domain and index pair with value equality. A new instance equal to an existing one
 * matches it in hash lookups, because hashing and equality use the same two fields.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class TemplateDesignerSymbolSite<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger variable windows. Read it through domain.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeSession;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 parentLock;

        [DebuggerHidden]
        public TemplateDesignerSymbolSite(T0 activeSession, T1 parentLock)
        {
            this.activeSession = activeSession;
            this.parentLock = parentLock;
        }

        public T0 domain => activeSession;

        public T1 index => parentLock;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var TemplateDesignerSymbolSite = value as TemplateDesignerSymbolSite<T0, T1>;
            // Returns false unless value is this same generic type whose domain and index both
            // equal these under default comparers.
            return TemplateDesignerSymbolSite != null && EqualityComparer<T0>.Default.Equals(activeSession, TemplateDesignerSymbolSite.activeSession) && EqualityComparer<T1>.Default.Equals(parentLock, TemplateDesignerSymbolSite.parentLock);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Uses the constant seed product, then scales and adds each field hash in order,
            // consistent with the fields Equals tests.
            return (((unchecked(260662638 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(activeSession)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(parentLock));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Output looks like "{ domain = d, index = 0 }". A null domain or index shows as empty
            // text.
            return String.Format(null, "{{ domain = {0}, index = {1} }}", new object[] { (activeSession != null) ? activeSession.ToString() : null, (parentLock != null) ? parentLock.ToString() : null });
        }
    }
}
