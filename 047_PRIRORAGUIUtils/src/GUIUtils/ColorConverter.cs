/*
 * Holds the trace source that all the converters log their errors to, and the converter that turns
 * an LedColourType into a SolidColorBrush and back. Two palettes exist: a softened default set of
 * RGB colours and a saturated set made of the standard WPF named brushes, chosen by the binding's
 * ConverterParameter. The static constructor builds both forward tables, freezes their brushes and
 * builds the reverse tables keyed by Color, so ConvertBack matches a brush by colour value rather
 * than by reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using PRIRORA.GUIUtils;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using GUIUtils;

namespace GUIUtils
{
	internal static class ConverterTrace
	{
		/// <summary>
		/// One static source shared by every converter in this assembly; each message carries its
		/// converter's name so the log shows which one failed.
		/// </summary>
		public static SeverityTraceSource Source = new SeverityTraceSource("Converters", true);
	}
}
namespace PRIRORA.GUIUtils
{
	public sealed class ColorConverter : IValueConverter
	{
		/// <summary>
		/// ConverterParameter value that selects the saturated palette; the comparison is an exact,
		/// case-sensitive string match.
		/// </summary>
		private const string SaturatedString = "SATURATED";

		public static ColorConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is LedColourType)
			{
				LedColourType colorValue = (LedColourType)value;

				// By default we get the Cyan colour for no-colour, which will stand out.
				if (colorValue == LedColourType.None)
				{
					colorValue = LedColourType.Cyan;
				}

				SolidColorBrush brush;
				// Any other parameter, including null or a non-string, selects the default
				// palette.
				if ((parameter is string) && ((string)parameter == SaturatedString))
				{
					// A miss in the saturated table does not fall back to the default table; it
					// goes straight to the error path.
					if (s_brushesByLedColourSaturated.TryGetValue(colorValue, out brush))
					{
						return brush;
					}
				}
				else if (s_brushesByLedColour.TryGetValue(colorValue, out brush))
				{
					return brush;
				}
			}

			// Reached for non-LedColourType input and for enum values missing from the chosen
			// table.
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorConverter: Cannot convert value to a brush.");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only SolidColorBrush input is accepted; other brush types and null go to the error
			// path.
			if (value is SolidColorBrush)
			{
				SolidColorBrush brush = (SolidColorBrush)value;
				LedColourType color;
				if ((parameter is string) && ((string)parameter == SaturatedString))
				{
					// Lookup is by Color, including alpha, so any brush with the same colour
					// matches, not just the cached instance. For example, a brush of 253,87,87 at
					// full alpha maps back to Red in the default palette.
					if (s_ledColoursByColorSaturated.TryGetValue(brush.Color, out color))
					{
						return color;
					}
				}
				else if (s_ledColoursByColor.TryGetValue(brush.Color, out color))
				{
					return color;
				}
			}

			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorConverter: Cannot convert back value to a LedColourType.");
			return DependencyProperty.UnsetValue;
		}

		public ColorConverter()
		{
		}

		private static readonly ColorConverter s_instance = new ColorConverter();
	   
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "This logic cannot be done inline")]
		static ColorConverter()
		{
			// Every Color in each table must be distinct, because ToDictionary throws on a
			// duplicate key. That would fail type initialisation and make the converter unusable,
			// so a new entry needs a colour not already used in its palette.
			s_brushesByLedColour = new Dictionary<LedColourType, SolidColorBrush>
			{
				{ LedColourType.None, Brushes.Transparent },
				{ LedColourType.White, Brushes.White },
				{ LedColourType.Red, new SolidColorBrush(Color.FromRgb(253, 87, 87)) },
				{ LedColourType.Green, new SolidColorBrush(Color.FromRgb(93, 232, 87)) },
				{ LedColourType.Blue, new SolidColorBrush(Color.FromRgb(133, 133, 243)) },
				{ LedColourType.Cyan, new SolidColorBrush(Color.FromRgb(108, 246, 246)) },
				{ LedColourType.Magenta, new SolidColorBrush(Color.FromRgb(246, 114, 246)) },
				{ LedColourType.Yellow, new SolidColorBrush(Color.FromRgb(245, 250, 22)) },
				{ LedColourType.Orange, new SolidColorBrush(Color.FromRgb(244, 158, 85)) },
				{ LedColourType.Purple, new SolidColorBrush(Color.FromRgb(173, 100, 243)) },
				{ LedColourType.LightGreen, new SolidColorBrush(Color.FromRgb(155, 251, 205)) },
				{ LedColourType.Pink, new SolidColorBrush(Color.FromRgb(248, 139, 194)) },
				{ LedColourType.LightBlue, new SolidColorBrush(Color.FromRgb(157, 157, 255)) },
			};
			// Color.FromRgb sets alpha to 255, so the default reverse keys are opaque, apart from
			// the None entry, which is Transparent.
			s_ledColoursByColor = s_brushesByLedColour.ToDictionary(e => e.Value.Color, e => e.Key);

			s_brushesByLedColourSaturated = new Dictionary<LedColourType, SolidColorBrush>
			{
				{ LedColourType.None, Brushes.Transparent },
				{ LedColourType.White, Brushes.White },
				{ LedColourType.Red, Brushes.Red },
				{ LedColourType.Green, Brushes.Green },
				{ LedColourType.Blue, Brushes.Blue },
				{ LedColourType.Cyan, Brushes.Cyan },
				{ LedColourType.Magenta, Brushes.Magenta },
				{ LedColourType.Yellow, Brushes.Yellow },
				{ LedColourType.Orange, Brushes.Orange },
				{ LedColourType.Purple, Brushes.Purple },
				{ LedColourType.LightGreen, Brushes.LightGreen },
				{ LedColourType.Pink, Brushes.Pink },
				{ LedColourType.LightBlue, Brushes.LightBlue },
			};

			// Freezing makes the shared static brushes read-only and usable from any thread, as
			// one instance is handed to every binding.
			foreach (var brush in s_brushesByLedColour.Values)
			{
				if (brush.CanFreeze)
				{
					brush.Freeze();
				}
			}

			foreach (var brush in s_brushesByLedColourSaturated.Values)
			{
				if (brush.CanFreeze)
				{
					brush.Freeze();
				}
			}

			s_ledColoursByColorSaturated = s_brushesByLedColourSaturated.ToDictionary(e => e.Value.Color, e => e.Key);
		}

		/// <summary>
		/// Forward tables are read by Convert; reverse tables, keyed by colour, are read by
		/// ConvertBack.
		/// </summary>
		private static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColour;
		private static readonly Dictionary<Color, LedColourType> s_ledColoursByColor;
		private static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColourSaturated;
		private static readonly Dictionary<Color, LedColourType> s_ledColoursByColorSaturated;
	}
}
