/*
 * Immutable pair of a deviceName and a deviceId value with value equality. Two instances are equal
 * when both components match under their types' default equality comparers. The hash code combines
 * both components, so equal pairs hash alike and the pair can serve as a dictionary key.
 */
using System;
using System.Diagnostics;

namespace WelveZo.Implementation {
	/// <summary>
	/// Container class that holds two values together.
	/// </summary>
	/// <remarks>
	/// This class is immutable.
	/// </remarks>
	/// <typeparam name="T0">The type of the first value.</typeparam>
	/// <typeparam name="T1">The type of the second value.</typeparam>	
	internal sealed class OptionsType<T0, T1> {
		/// <summary>
		/// Hidden from debugger variable views, so only the deviceName and deviceId properties
		/// show.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly T0 deviceNameValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly T1 deviceIdValue;
		[DebuggerHidden]
		public OptionsType( T0 deviceName, T1 deviceId ) {
			this.deviceNameValue = deviceName;
			this.deviceIdValue = deviceId;
		}
		public T0 deviceName { get { return deviceNameValue; } }
		public T1 deviceId { get { return deviceIdValue; } }
		[DebuggerHidden]
		public override bool Equals( object value ) {
			var tuple = value as OptionsType<T0,T1>;
			return tuple != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(deviceNameValue, tuple.deviceNameValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(deviceIdValue, tuple.deviceIdValue);
		}
		[DebuggerHidden]
		public override int GetHashCode() {
			return (unchecked(-129746364 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(deviceNameValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(deviceIdValue);
		}
		[DebuggerHidden]
		public override string ToString() {
			// A null component prints as empty text, because the null-conditional yields null and
			// string.Format renders null as empty.
			return string.Format(null, "{{ deviceName = {0}, deviceId = {1} }}", new object[] { deviceNameValue?.ToString(), deviceIdValue?.ToString() });
		}
	}
}
