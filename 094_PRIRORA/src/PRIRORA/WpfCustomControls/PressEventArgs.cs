/*
 * Routed event arguments carrying a single press state, fixed at construction.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls
{
	public class PressEventArgs : RoutedEventArgs
	{
		public PressEventArgs(RoutedEvent routedEvent, bool pressState) :
			base(routedEvent)
		{
			PressState = pressState;
		}

		public bool PressState { get; private set; }
	}
}
