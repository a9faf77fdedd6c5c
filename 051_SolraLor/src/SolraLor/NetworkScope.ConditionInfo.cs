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

    internal sealed class NetworkScopeConditionInfo<T0, T1>
    {
        [DebuggerHidden]
        public NetworkScopeConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 transparentIdentifier { get { return activeManager; } }
        public T1 reverseMappedAddress { get { return wrapperSet; } }
        /// <summary>
        /// Equal only to another instance of this same closed type whose two values are equal under
        /// their default comparers. A null in both corresponding positions counts as a match.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as NetworkScopeConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(-137496976 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        /// <summary>
        /// The labels in the output come only from the format string. A null value prints as empty
        /// text, so a pair (x, null) ends with "reverseMappedAddress =  }".
        /// </summary>
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
