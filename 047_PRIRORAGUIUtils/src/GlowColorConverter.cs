/*
 * Picks a glow resource for an LED colour by looking up a named resource in the application's
 * resources on every call. Resources are found by key through TryFindResource, so the result is
 * whatever object is defined under that key, not necessarily a brush. Missing resources, unlisted
 * enum values and non-LedColourType input are all traced and returned as
 * DependencyProperty.UnsetValue. ConvertBack is not supported.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	public sealed class GlowColorConverter : IValueConverter
	{
		public static GlowColorConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is LedColourType)
			{
				// Starts as null so that both an unmatched case and a failed lookup reach the same
				// error path below.
				object result = null;
				switch ((LedColourType)value)
				{
					// NotSet and White share the plain "Glow" resource rather than having distinct
					// keys.
					case LedColourType.NotSet:		result = Application.Current.TryFindResource("Glow"); break;
					case LedColourType.White:		result = Application.Current.TryFindResource("Glow"); break;
					case LedColourType.Red:			result = Application.Current.TryFindResource("RedGlow"); break;
					case LedColourType.Green:		result = Application.Current.TryFindResource("GreenGlow"); break;
					case LedColourType.Blue:		result = Application.Current.TryFindResource("BlueGlow"); break;
					case LedColourType.Cyan:		result = Application.Current.TryFindResource("CyanGlow"); break;
					case LedColourType.Magenta:		result = Application.Current.TryFindResource("MagentaGlow"); break;
					case LedColourType.Yellow:		result = Application.Current.TryFindResource("YellowGlow"); break;
					case LedColourType.Orange:		result = Application.Current.TryFindResource("OrangeGlow"); break;
					case LedColourType.Purple:		result = Application.Current.TryFindResource("PurpleGlow"); break;
					case LedColourType.LightGreen:	result = Application.Current.TryFindResource("LightGreenGlow"); break;
					case LedColourType.Pink:		result = Application.Current.TryFindResource("PinkGlow"); break;
					case LedColourType.LightBlue:	result = Application.Current.TryFindResource("LightBlueGlow"); break;

					// Values not listed, such as any other enum member, leave result null.
					default: break;
				}

				// TryFindResource returns null for a missing key, so a resource absent from the
				// application's dictionaries ends up traced rather than bound as null.
				if (result != null)
				{
					return result;
				}
			}

			global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GlowColorConverter: Cannot convert value to a brush");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a two-way binding gets UnsetValue and an error trace.
			global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GlowColorConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		public GlowColorConverter()
		{
		}

		private static readonly GlowColorConverter s_instance = new GlowColorConverter();
	}
}
