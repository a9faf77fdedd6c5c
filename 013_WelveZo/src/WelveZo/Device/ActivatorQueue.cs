using System.Diagnostics;

namespace WelveZo.Device
{
	/// <summary>
	/// Component type
	/// </summary>
	internal interface ActivatorQueue
	{
		/// <summary>
		/// Trace source of the component.
		/// </summary>
		TraceSource TraceSource { get; }

		/// <summary>
		/// Unique name of the component within the PC software.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Checks whether the component is online
		/// </summary>
		bool IsOnline { get; }
	}
}
