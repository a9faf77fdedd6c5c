using System;

namespace PRIRORA.NetworkTypes.OutputActionLib
{
	/// <summary>
	/// The data an output action sends when it fires (GPO states, a MIDI message, an event).
	/// Output actions sort on it.
	/// </summary>
	public interface IOutputActionData : IComparable
	{
	}
}
