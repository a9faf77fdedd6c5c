using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.InputActionLib
{
	/// <summary>
	/// The data an input action responds to (GPI states, a MIDI message, a timecode, an event).
	/// Input actions sort on it and compare it with incoming data to decide whether to fire.
	/// </summary>
	public interface IInputActionData : IComparable
	{
		/// <summary>
		/// The numbers (inputs, notes, event) the data is made of.
		/// </summary>
		IEnumerable<int> Numbers { get; }
	}
}
