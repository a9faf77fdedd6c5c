/*
 * Subclasses Led only to override default style metadata, so WPF resolves this control's own theme
 * style.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// Standard LED.
	/// </summary>
	public class LayerBankColourBarLed : Led
	{
		static LayerBankColourBarLed()
		{
			// Without this override, WPF applies the base Led style key to this control.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LayerBankColourBarLed), new FrameworkPropertyMetadata(typeof(LayerBankColourBarLed)));
		}
	}
}
