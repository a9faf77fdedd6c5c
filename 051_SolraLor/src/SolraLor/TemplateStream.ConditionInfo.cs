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

    internal sealed class TemplateStreamConditionInfo<T0, T1>
    {
        [DebuggerHidden]
        public TemplateStreamConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 groupingId { get { return activeManager; } }
        public T1 domain { get { return wrapperSet; } }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Any object that is not this exact closed generic type, null included, leaves a null
            // here and so compares unequal.
            var a = value as TemplateStreamConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(1203627748 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        /// <summary>
        /// For example, ("g1", null) prints "{ groupingId = g1, domain =  }", because string.Format
        /// writes null as empty text.
        /// </summary>
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ groupingId = {0}, domain = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        /// <summary>
        /// Read-only, so the pair's hash cannot change while it sits in a dictionary, as long as
        /// the values themselves do not change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
