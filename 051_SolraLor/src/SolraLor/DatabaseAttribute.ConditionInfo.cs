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

    internal sealed class DatabaseAttributeConditionInfo<T0, T1>
    {
        [DebuggerHidden]
        public DatabaseAttributeConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 domain { get { return activeManager; } }
        public T1 index { get { return wrapperSet; } }
        /// <summary>
        /// Two separate instances with the same content are equal, and a null argument returns
        /// false.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as DatabaseAttributeConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(1868875844 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        /// <summary>
        /// string.Format writes a null argument as empty text, so a pair built as (7, null) prints
        /// "{ domain = 7, index =  }". The doubled braces in the format string are escapes for
        /// literal braces.
        /// </summary>
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ domain = {0}, index = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
