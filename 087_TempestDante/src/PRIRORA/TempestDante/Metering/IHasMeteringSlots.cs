using System.Collections.Generic;

namespace PRIRORA.TempestDante.Metering
{
	/// <summary>
	/// Interface exposing endpoint's metering slot information.
	/// </summary>
	public interface IHasMeteringSlots
	{
		/// <summary>
		/// Returns the maximum number of metering slot numbers
		/// that may be provided by the <see cref="Slots"/> enumerator.
		/// </summary>
		uint SlotCount { get; }

		/// <summary>
		/// Supplies an enumerable with the endpoint's metering slot numbers.
		/// </summary>
		IEnumerable<uint> Slots { get; }
	}
}
