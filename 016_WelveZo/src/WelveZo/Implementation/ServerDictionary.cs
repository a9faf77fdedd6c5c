using System;
using System.Collections.Generic;
using System.Diagnostics;

using DanteFacade;


namespace WelveZo.Implementation
{
	/// <summary>
	/// Contains a <see cref="ServerDictionary{T0,T1}.deviceName"/> and <see cref="ServerDictionary{T0,T1}.deviceId"/> pair
	/// </summary>
	/// <typeparam name="T0">deviceName type</typeparam>
	/// <typeparam name="T1">deviceId type</typeparam>
	internal sealed class ServerDictionary<T0,T1>
	{
		#region Fields

		/// <summary>
		/// The deviceName of the pair
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 deviceNameValue;
		
		/// <summary>
		/// The deviceId of the pair
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 deviceIdValue;

		#endregion

		/// <summary>
		/// Construct a pair
		/// </summary>
		/// <param name="deviceName">The deviceName of the pair</param>
		/// <param name="deviceId">The deviceId of the pair</param>
		[DebuggerHidden]
		public ServerDictionary(T0 deviceName, T1 deviceId)
		{
			deviceNameValue = deviceName;
			deviceIdValue = deviceId;
		}


		/// <summary>
		/// The deviceName of the pair
		/// </summary>
		public T0 deviceName { get { return deviceNameValue; } }

		/// <summary>
		/// The deviceId of the pair
		/// </summary>
		public T1 deviceId { get { return deviceIdValue; } }


		/// <summary>
		/// Determine if the specified object is equal to this class instance
		/// </summary>
		/// <param name="value">The object to test</param>
		/// <returns>
		/// True if they are equal otherwise false
		/// </returns>
		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// A null or a different type fails the cast and yields false, so Equals never throws
			// on foreign input.
			ServerDictionary<T0,T1> other = value as ServerDictionary<T0,T1>;

			// Both members are compared with their default comparers, so two pairs holding equal
			// values count as the same key even when they are distinct instances.
			return (
				(other != null) &&
				EqualityComparer<T0>.Default.Equals(deviceNameValue, other.deviceNameValue) &&
				EqualityComparer<T1>.Default.Equals(deviceIdValue, other.deviceIdValue)
				);
		}
		
		/// <summary>
		/// Get the hash code for this instance.
		/// </summary>
		/// <returns>
		/// The hash code
		/// </returns>
		[DebuggerHidden]
		public override int GetHashCode()
		{
			// Mixes both member hashes so pairs that differ in either member usually hash apart;
			// unchecked lets the multiplication wrap instead of throwing on overflow.
			return unchecked((((-129746364 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(deviceNameValue)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(deviceIdValue));
		}
		
		/// <summary>
		/// returns the string representation of this tuple containing the current deviceName and deviceId
		/// </summary>
		/// <returns>the deviceName and deviceId formated</returns>
		[DebuggerHidden]
		public override string ToString()
		{
			// Null members print as empty through the null-conditional, so ToString never throws
			// for a null deviceName or deviceId.
			return string.Format(null, "{{ deviceName = {0}, deviceId = {1} }}", new object[] { deviceNameValue?.ToString(), deviceIdValue?.ToString() });
		}
	}
}
