using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIUtils.Text
{
	/// <summary>
	/// Builds the FormattedText that controls draw or measure their text with.
	/// </summary>
	public static class FormattedTextUtils
	{
		/// <summary>
		/// Left-to-right text in the current culture and the default UI font, at the DPI of the visual.
		/// </summary>
		public static FormattedText MakeFormattedTextWithDefaults(Visual visual, string text, Brush foreground, double fontSize)
		{
			var typeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
			return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, foreground,
			                         VisualTreeHelper.GetDpi(visual).PixelsPerDip);
		}
	}
}
