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

    internal sealed class AspectEventArgsConditionInfo<T0, T1>
    {
        /// <summary>
        /// No null checks, so either value may be null.
        /// </summary>
        [DebuggerHidden]
        public AspectEventArgsConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 domain { get { return activeManager; } }
        public T1 signalCarrier { get { return wrapperSet; } }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as AspectEventArgsConditionInfo<T0, T1>;
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        /// <summary>
        /// Folds the two field hashes into a seed with a multiply-and-add step, so order matters
        /// and swapping the values generally changes the result. The constant product is wrapped in
        /// unchecked so it compiles even though it overflows int; the later arithmetic follows the
        /// project's overflow-checking setting.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(608199408 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ domain = {0}, signalCarrier = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
