using System.Windows;

// The default styles of the controls that set their default style key to their own type are in
// this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PRIRORA.WpfCustomControls
{
	/// <summary>
	/// Shared resource keys; theme dictionaries must declare resources with matching type and id
	/// pairs to be found by these keys.
	/// </summary>
	public class Theming
	{
		public static ResourceKey PopupButtonStyleKey =
			new ComponentResourceKey(typeof(PriroraButton), "KeyboardButtonStyle");

		public static ResourceKey PopupFigureButtonStyleKey =
			new ComponentResourceKey(typeof(PriroraButton), "KeyboardFigureButtonStyle");

		public static ResourceKey PopupCloseButtonStyleKey =
			new ComponentResourceKey(typeof(PriroraButton), "PopupCloseButtonStyle");

		public static ResourceKey WindowBackgroundBrushKey =
			new ComponentResourceKey(typeof(Window), "WindowBackgroundBrush");
		public static ResourceKey WindowBorderBrushKey =
			new ComponentResourceKey(typeof(Window), "WindowBorderBrush");

		public static ResourceKey DragHandleControlStyleKey =
			new ComponentResourceKey(typeof(System.Windows.Controls.Control), "DragHandleControlStyle");
	}
}
