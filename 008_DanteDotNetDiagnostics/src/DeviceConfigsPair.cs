namespace DanteDotNet.Diagnostics
{
    internal sealed class DeviceConfigsPair<TDevice, TConfigs>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TDevice deviceValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly TConfigs configsValue;
        [System.Diagnostics.DebuggerHidden] public DeviceConfigsPair(TDevice device, TConfigs configs) { this.deviceValue = device; this.configsValue = configs; }
        public TDevice device { get { return deviceValue; } }
        public TConfigs configs { get { return configsValue; } }
        /// <summary>
        /// Equal only to another instance of the same closed generic type whose two values match
        /// under the default comparers for their types.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override bool Equals(object value) { DeviceConfigsPair<TDevice, TConfigs> other = value as DeviceConfigsPair<TDevice, TConfigs>; return other != null && System.Collections.Generic.EqualityComparer<TDevice>.Default.Equals(deviceValue, other.deviceValue) && System.Collections.Generic.EqualityComparer<TConfigs>.Default.Equals(configsValue, other.configsValue); }
        /// <summary>
        /// The hash mixes both values in a fixed order, so swapping device and configs changes it;
        /// equal instances always give equal hashes.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override int GetHashCode() { return (unchecked(-2132329431 * -1521134295) + System.Collections.Generic.EqualityComparer<TDevice>.Default.GetHashCode(deviceValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TConfigs>.Default.GetHashCode(configsValue); }
        /// <summary>
        /// A null value formats as empty text rather than throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden] public override string ToString() { return string.Format(null, "{{ device = {0}, configs = {1} }}", new object[] { deviceValue?.ToString(), configsValue?.ToString() }); }
    }
}
