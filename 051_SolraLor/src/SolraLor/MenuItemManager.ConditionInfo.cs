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

    internal sealed class MenuItemManagerConditionInfo<T0, T1>
    {
        [DebuggerHidden]
        public MenuItemManagerConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 Id { get { return activeManager; } }
        public T1 Domain { get { return wrapperSet; } }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as MenuItemManagerConditionInfo<T0, T1>;
            // The as type test rejects null and other types. The result is true only when both Id
            // and Domain match under their default comparers.
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        /// <summary>
        /// Computes a fixed seed times a constant, plus Id's hash, times the constant again, plus
        /// Domain's hash. Equal pairs therefore always hash alike.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(1654673433 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ Id = {0}, Domain = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
