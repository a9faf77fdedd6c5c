namespace DanteDotNet.Diagnostics
{
    internal sealed class FormInfo<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly T0 deviceValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly T1 configsValue;
        [System.Diagnostics.DebuggerHidden] public FormInfo(T0 device, T1 configs) { this.deviceValue = device; this.configsValue = configs; }
        public T0 device { get { return deviceValue; } }
        public T1 configs { get { return configsValue; } }
        /// <summary>
        /// Equal only to another instance of the same closed generic type whose two values match
        /// under the default comparers for their types.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override bool Equals(object value) { FormInfo<T0, T1> other = value as FormInfo<T0, T1>; return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(deviceValue, other.deviceValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(configsValue, other.configsValue); }
        /// <summary>
        /// The hash mixes both values in a fixed order, so swapping device and configs changes it;
        /// equal instances always give equal hashes.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override int GetHashCode() { return (unchecked(-2132329431 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(deviceValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(configsValue); }
        /// <summary>
        /// A null value formats as empty text rather than throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override string ToString() { return string.Format(null, "{{ device = {0}, configs = {1} }}", new object[] { deviceValue?.ToString(), configsValue?.ToString() }); }
    }
}
