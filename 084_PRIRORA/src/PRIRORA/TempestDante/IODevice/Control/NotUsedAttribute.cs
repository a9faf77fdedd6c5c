using System;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Marks a handler parameter that the handler's body does not read (an event sender or event
	/// arguments required by the delegate's signature).
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class NotUsedAttribute : Attribute
	{
	}
}
