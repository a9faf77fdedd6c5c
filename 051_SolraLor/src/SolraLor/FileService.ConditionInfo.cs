using System;
using System.Collections.Generic;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Networking.Diagnostics;
using PRIRORA.SolraLor.NetTableSwitch.Configuration;
using PRIRORA.SolraLor.Sessions;
using PRIRORA.SolraLor.UserMessaging;
using PRIRORA.SolraLor.WindowManagement;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    using System.Diagnostics;

    internal sealed class FileServiceConditionInfo<T0, T1>
    {
        /// <summary>
        /// Neither value is validated; a null is stored like any other value and later compares
        /// equal to another null.
        /// </summary>
        [DebuggerHidden]
        public FileServiceConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 groupingId { get { return activeManager; } }
        public T1 groupable { get { return wrapperSet; } }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as FileServiceConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        /// <summary>
        /// Each field's hash comes from its default comparer, which does not throw on null. The
        /// hash is mixed in by multiplying the running total and adding, so a pair equal under
        /// Equals always produces the same hash.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(-2123105587 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ groupingId = {0}, groupable = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
