using System;

namespace PRIRORA.TempestDante.Metering
{
	/// <summary>
	/// Indicates that an object will be notified about signal overload events.
	/// </summary>
	public interface IHandlesSignalOverload
	{
		/// <summary>
		/// Gets the meter slot number to monitor.
		/// </summary>
		int MeterSlotNumber { get; }

		/// <summary>
		/// Called when the referenced meter instance has experienced an overload.
		/// </summary>
		void HandleOverload();

		/// <summary>
		/// Called by an object's <see cref="IHandlesSignalOverload.HandleOverload()"/> implementation to
		/// reset the "latch," i.e. begin listening once more to events.
		/// </summary>
		Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback { get; set; }
	}
}
