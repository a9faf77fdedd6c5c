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

    internal sealed class SolutionOptionsConditionInfo<T0, T1>
    {
        [DebuggerHidden]
        public SolutionOptionsConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 registeredHostId { get { return activeManager; } }
        public T1 snapshottedHost { get { return wrapperSet; } }
        /// <summary>
        /// Comparison runs field by field with the default comparer of each type parameter, so a
        /// reference type without its own Equals is compared by identity.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as SolutionOptionsConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(294172320 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        /// <summary>
        /// A null host prints as nothing: (4, null) gives "{ registeredHostId = 4, snapshottedHost
        /// =  }".
        /// </summary>
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        /// <summary>
        /// Never shown in the debugger, which leaves the two properties as the visible view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
