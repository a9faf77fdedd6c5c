/*
 * Chooses a text brush that contrasts with each LED colour's background: a dark grey of 48,48,48
 * for light colours and a near-white of 254,254,254 for dark ones. The brushes are built and
 * frozen once in the static constructor and shared by every binding. ConvertBack maps a
 * SolidColorBrush to an LedColourType by comparing it with the standard WPF named brushes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using PRIRORA.GUIUtils;
using PRIRORA.Severity;
using GUIUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
	public sealed class LabelColorConverter : IValueConverter
	{
		public static LabelColorConverter Instance
		{
			get { return s_instance; }
		}
		
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			SolidColorBrush brush;
			// The type test comes first so that the cast inside TryGetValue cannot throw; enum
			// values missing from the table fail the lookup and are traced.
			if (value is LedColourType && s_brushesByLedColour.TryGetValue((LedColourType)value, out brush))
			{
				return brush;
			}

			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LabelColorConverter: Cannot convert value to a brush");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is SolidColorBrush)
			{
				SolidColorBrush brush = (SolidColorBrush)value;
				// Comparisons are by Color value including alpha, against WPF's named brushes
				// rather than this converter's own palette. A brush produced by Convert, such as
				// 48,48,48, matches none of them and reaches the NotSet return below.
				if (brush.Color == Brushes.Transparent.Color)
				{
					return LedColourType.NotSet;
				}
				else if (brush.Color == Brushes.White.Color)
				{
					return LedColourType.White;
				}
				else if (brush.Color == Brushes.Red.Color)
				{
					return LedColourType.Red;
				}
				else if (brush.Color == Brushes.Green.Color)
				{
					return LedColourType.Green;
				}
				else if (brush.Color == Brushes.Blue.Color)
				{
					return LedColourType.Blue;
				}
				else if (brush.Color == Brushes.Cyan.Color)
				{
					return LedColourType.Cyan;
				}
				else if (brush.Color == Brushes.Magenta.Color)
				{
					return LedColourType.Magenta;
				}
				else if (brush.Color == Brushes.Yellow.Color)
				{
					return LedColourType.Yellow;
				}
				else if (brush.Color == Brushes.Orange.Color)
				{
					return LedColourType.Orange;
				}
				else if (brush.Color == Brushes.Purple.Color)
				{
					return LedColourType.Purple;
				}
				else if (brush.Color == Brushes.LightGreen.Color)
				{
					return LedColourType.LightGreen;
				}
				else if (brush.Color == Brushes.Pink.Color)
				{
					return LedColourType.Pink;
				}
				else if (brush.Color == Brushes.LightBlue.Color)
				{
					return LedColourType.LightBlue;
				}

				// A SolidColorBrush of any unmatched colour yields NotSet without a trace; only
				// non-SolidColorBrush input is logged.
				return LedColourType.NotSet;
			}

			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LabelColorConverter: Cannot convert back value to a LedColourType.");
			return DependencyProperty.UnsetValue;
		}

		public LabelColorConverter()
		{
		}

		private static readonly LabelColorConverter s_instance = new LabelColorConverter();

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="This logic cannot be done inline")]
		static LabelColorConverter()
		{
			// 0x30 equals 48, so NotSet gets the same dark grey as White, Green and the other
			// light colours. For example, Red gives 254,254,254 and Yellow gives 48,48,48.
			s_brushesByLedColour = new Dictionary<LedColourType,SolidColorBrush>
			{
				{ LedColourType.NotSet, new SolidColorBrush(Color.FromRgb(0x30,48,48)) },
				{ LedColourType.White, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Red, new SolidColorBrush(Color.FromRgb(254,254,254)) },
				{ LedColourType.Green, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Blue, new SolidColorBrush(Color.FromRgb(254,254,254)) },
				{ LedColourType.Cyan, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Magenta, new SolidColorBrush(Color.FromRgb(254,254,254)) },
				{ LedColourType.Yellow, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Orange, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Purple, new SolidColorBrush(Color.FromRgb(254,254,254)) },
				{ LedColourType.LightGreen, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.Pink, new SolidColorBrush(Color.FromRgb(48,48,48)) },
				{ LedColourType.LightBlue, new SolidColorBrush(Color.FromRgb(48,48,48)) },
			};

			// Frozen brushes are read-only and can be shared across threads, which the single
			// static table relies on.
			foreach (var brush in s_brushesByLedColour.Values)
			{
				if (brush.CanFreeze)
				{
					brush.Freeze();
				}
			}
		}

		private static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColour;
	}
}
