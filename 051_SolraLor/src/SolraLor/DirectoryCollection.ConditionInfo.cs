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

    internal sealed class DirectoryCollectionConditionInfo<T0, T1>
    {
        /// <summary>
        /// DebuggerHidden on the constructor and on the overrides makes the debugger step over them
        /// rather than into them.
        /// </summary>
        [DebuggerHidden]
        public DirectoryCollectionConditionInfo(T0 activeManager, T1 wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }
        public T0 orderedComponentSet { get { return activeManager; } }
        public T1 io { get { return wrapperSet; } }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            var a = value as DirectoryCollectionConditionInfo<T0, T1>;
            // Fails on null and on any object that is not this exact closed type. Otherwise both
            // fields must match under EqualityComparer<T>.Default, which uses IEquatable<T> when
            // the type implements it and Object.Equals otherwise.
            return a != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activeManager, a.activeManager) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wrapperSet, a.wrapperSet);
        }
        [DebuggerHidden]
        public override int GetHashCode() { return (unchecked(-1176470170 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activeManager)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wrapperSet); }
        [DebuggerHidden]
        public override string ToString() { return string.Format((IFormatProvider)null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[] { activeManager == null ? ((object)null) : activeManager.ToString(), wrapperSet == null ? ((object)null) : wrapperSet.ToString() }); }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 activeManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 wrapperSet;
    }
}
